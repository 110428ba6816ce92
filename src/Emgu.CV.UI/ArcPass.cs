/*
 * Holds a serializable arc as plain fields: center, radius, start and end angles, central angle,
 * length and turning direction. No code here keeps these fields consistent with each other.
 */
using System;
using System.Windows.Forms;
using Emgu.CV.UI.ROI;
using Emgu.CV.UI.Overlay;

namespace Emgu.CV.UI
{
  //----------------------
  // 自定义圆弧结构体始末点、转向
  //----------------------
  [Serializable]
  public struct ArcPass
  {
    public PointContour Center; //圆心
    public Single CenterAngle; //始末圆心角度
    public Single ArcLength;
    public Single StartAngle; //始点角度[-180-180]
    public Single EndAngle; //末点角度[-180-180]
    public Single R; //半径
    /// <summary>
    /// The field shares its enum type's name, which C# permits.
    /// </summary>
    public Arc_Dir Arc_Dir; //圆的转向

  }

  //----------------------
  // 旋转方向
  //----------------------
  public enum Arc_Dir
  {
    顺时针, //规定顺时针的情况下 始点角度在负数这边
    逆时针
  }
}
