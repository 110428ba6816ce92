/*
 * Keeps named overlay drawing collections with a delayed change event, and defines the editable
 * ROI shapes an ImageBox draws and drags: a point, a polygon, a polyline and a positioning marker
 * with width and height arms. Overlays owns a default Overlay plus named ones created on first
 * lookup, and raises OverlaysChanged from a 20 ms WinForms timer tick rather than at once. The
 * shapes keep their geometry in PointContour values and support relative Move, absolute MoveTo and
 * Clone. The static CheckEx helpers store a hit code from Roi.CheckDistance in EditObj.PosNum and
 * set the cursor. MouseMoveSelection then edits the shape according to that code and reports the
 * change through OnRoiChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Emgu.CV;

namespace Emgu.CV.UI.Overlay
{
	/// <summary>
	/// 使用者覆蓋物件集合管理類別，允許我們在正式的影像畫圖之前畫一張草圖
	/// </summary>
    [Serializable]
	public class Overlays : List<Overlay>
	{
		internal VisionImage Image;
		internal Overlay OverlayDefault;//使用者覆蓋物件,預設集合
		/// <summary>
		/// Not serialized, so OnDeserialized has to build a new timer; without that a deserialized
		/// instance would hold a null timer.
		/// </summary>
		[NonSerialized]
		internal Timer OverlaysChangedTimer;
		/// <summary>
		/// Tick passes this value to OverlaysChanged and never clears it, so a later tick reports
		/// the same overlay again unless it is replaced.
		/// </summary>
		internal Overlay ChangedOverlay;//佇列使用者繪圖物件集合有了改變

		/// <summary>
		/// Creates the default overlay bound to this collection and the 20 ms timer whose Tick
		/// handler raises OverlaysChanged.
		/// </summary>
		public Overlays()
		{
			OverlayDefault = new Overlay("Default", this);
			OverlaysChangedTimer = new Timer();
			OverlaysChangedTimer.Interval = 20;
			OverlaysChangedTimer.Tick += OverlaysChangedTimer_Tick;
		}

		/// <summary>
		/// Binary deserialization does not run the constructor and skips the timer field, so this
		/// repeats the constructor's timer setup while keeping the deserialized OverlayDefault.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			OverlaysChangedTimer = new Timer();
			OverlaysChangedTimer.Interval = 20;
			OverlaysChangedTimer.Tick += OverlaysChangedTimer_Tick;
		}

		private void OverlaysChangedTimer_Tick(object sender, System.EventArgs e)
		{
			// Stopping before raising makes each start of the timer produce a single notification
			// instead of one every 20 ms.
			OverlaysChangedTimer.Stop();
			OnOverlaysChanged(ChangedOverlay);
		}

		/// <summary>
		/// 預設使用者覆蓋物件集合
		/// </summary>
		public Overlay Default
		{
			get { return OverlayDefault; }
		}

		/// <summary>
		/// 提供一種方式取得指間名稱的使用者覆蓋物件繪圖集合
		/// </summary>
		public Overlay this[string name]
		{
			get
			{
				// Find returns the first overlay with this name, so if names repeat, the later
				// overlays with that name are never returned here.
				Overlay find = this.Find(s => s.Name == name);
				if (find != null)
				{
					return find;
				}
				else
				{
					// A missing name is added as a new Overlay, so even a read grows the list;
					// this[this.Count - 1] uses the int indexer and returns the overlay just
					// added.
					this.Add(new Overlay(name, this));
					return this[this.Count - 1];
				}
			}
		}

		/// <summary>
		/// Replaces the destination's default contents and named overlays with this collection's.
		/// The named Overlay objects are added by reference, so both collections then hold the same
		/// instances.
		/// </summary>
		public void CopyTo(VisionImage destination)
		{
			destination.Overlays.OverlayDefault.Clear();
			destination.Overlays.Clear();
			if (OverlayDefault.Count > 0)
			{
				destination.Overlays.OverlayDefault.AddRange(OverlayDefault.ToArray());
			}
			if (Count > 0)
			{
				destination.Overlays.AddRange(this.ToArray());
			}
		}

		/// <summary>
		/// 使用者覆蓋物件集合有了改變
		/// </summary>
		public event OverlaysChangedEventHandler OverlaysChanged;

		public delegate void OverlaysChangedEventHandler(Overlay sender);

		internal void OnOverlaysChanged(Overlay o)
		{
			// With no subscribers the null-conditional call does nothing.
			OverlaysChanged?.Invoke(o);
		}
	}

	/// <summary>
	/// 標記類別 - XPoint
	/// </summary>
    [Serializable]
	public class PointContour : Shape
	{
		#region "Declaration"

		public float X;//X
		public float Y;//Y
		/// <summary>
		/// Angle in degrees; PositioningContour turns it into radians with C / 180 * π to rotate
		/// its arms. Equals compares it but == ignores it.
		/// </summary>
		public float C;//角度
		/// <summary>
		/// The PointF and Point constructors leave this default of Cross in place.
		/// </summary>
		public PointSymbolType symbol = PointSymbolType.Cross;
		#endregion

		#region "Construction"

		public PointContour()
		{
			X = 0f;
			Y = 0f;
			C = 0f;
		}

		public PointContour(float x, float y, PointSymbolType symbol = PointSymbolType.Cross)
		{
			X = x;
			Y = y;
			C = 0f;
			this.symbol = symbol;
		}

		public PointContour(float x, float y, float c, PointSymbolType symbol = PointSymbolType.Cross)
		{
			X = x;
			Y = y;
			C = c;
			this.symbol = symbol;
		}

		/// <summary>
		/// Copies all four fields, symbol included, so Clone gives an equal but independent point.
		/// </summary>
		public PointContour(PointContour Point)
		{
			X = Point.X;
			Y = Point.Y;
			C = Point.C;
			symbol = Point.symbol;
		}

		public PointContour(PointF Point)
		{
			X = Point.X;
			Y = Point.Y;
			C = 0f;
		}

		public PointContour(Point Point)
		{
			X = Point.X;
			Y = Point.Y;
			C = 0f;
		}
		#endregion

		#region "Methods"

		/// <summary>
		/// 初始化
		/// </summary>
		public void Initialize(float X, float Y)
		{
			this.X = X;
			this.Y = Y;
		}

        /// <summary>
        /// 移动
        /// </summary>
        public override void Move(float Dx, float Dy)
		{
			X += Dx;
			Y += Dy;
		}

		/// <summary>
		/// Despite the parameter names, these are absolute coordinates, not offsets.
		/// </summary>
		public override void MoveTo(float Dx, float Dy)
		{
			X = Dx;
			Y = Dy;
		}

		public override object Clone()
		{
			return new PointContour(this);
		}

		public override string ToString()
		{
			return "Point";
		}

		public Point ToPoint
		{
			// The int casts truncate toward zero, so (2.7, -1.5) becomes (2, -1).
			get { return new Point((int)X, (int)Y); }
		}

		public PointF ToPointF
		{
			get { return new PointF(X, Y); }
		}

		public System.Windows.Media.Media3D.Vector3D ToVector3D
		{
			get { return new System.Windows.Media.Media3D.Vector3D(X, Y, 0); }
		}

		public System.Numerics.Vector3 ToVector3
		{
			get { return new System.Numerics.Vector3(X, Y, 0); }
		}

		public enum PointSymbolType
		{
			Pixel,
			Cross,
		}
		#endregion

		#region "Event"

		/// <summary>
		/// Adds a cross point at the cursor's image position when an image is loaded. Coloring
		/// Items[Count - 1] relies on Roi.Add appending the new item at the end.
		/// </summary>
		internal static void MouseDown(ImageBox View)
		{
			if (View.Image != null)
			{
                PointF Point = View.ImagePosition;
				PointContour p = new PointContour(Point.X, Point.Y, PointSymbolType.Cross);
				View.Roi.Add(p);
				View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
			}
		}

		/// <summary>
		/// Moves the point by the difference between the cursor and the stored offset, then stores
		/// the cursor as the new reference. Each call therefore applies only the increment: offset
		/// (10,10) and cursor (13,12) move the point by (3,2) and store (13,12).
		/// </summary>
		internal static void MouseMoveSelection(ImageBox View, int i)
		{
            PointF Point = View.ImagePosition;
			PointF PointOffset = View.ImagePositionOffset;

			View.Roi.Items[i].Shape.Move(Point.X - PointOffset.X, Point.Y - PointOffset.Y);
			PointOffset.X = Point.X;
			PointOffset.Y = Point.Y;
			// PointF is a struct, so the changed local copy must be written back or the next call
			// would measure from the old position.
			View.ImagePositionOffset = PointOffset;
			View.Invalidate();
			View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
		}


		internal static bool CheckEx(ImageBox View, int i, PointF Point, ref bool OnRefresh)
		{
			// Records the hit code for MouseMoveSelection. A hit shows the move cursor and asks
			// the caller to refresh, and a miss resets the item's color to the default.
			View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
			if (View.Roi.Items[i].IsScope)
			{
				View.Cursor = Cursors.SizeAll;
				OnRefresh = true;
			}
			else
			{
				View.Roi.Items[i].EditObj.color = View.Roi.DefaultColor;
			}
			return View.Roi.Items[i].IsScope;
		}



		#endregion

		#region "Operator"

		public static PointContour operator +(PointContour left, PointContour right)
		{
			return Add(left, right);
		}
		public static PointContour operator -(PointContour left, PointContour right)
		{
			return Subtract(left, right);
		}

        public static PointContour operator +(PointContour pt, SizeF sz)
		{
			return Add(pt, sz);
		}
        public static PointContour operator -(PointContour pt, SizeF sz)
		{
			return Subtract(pt, sz);
		}

		public static bool operator ==(PointContour left, PointContour right)
		{
			// Compares X and Y only. Two nulls are equal, and a null against a point is unequal,
			// because the lifted comparison of null with a float is false.
			return (left?.X == right?.X && left?.Y == right?.Y);
		}

		public static bool operator !=(PointContour left, PointContour right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			PointContour p = obj as PointContour;
			if (p == null)
				return false;

			// Stricter than ==: it also requires equal C and the exact same runtime type, so a
			// PointContour and a PositioningContour at the same spot are == but not Equals.
			return p.X == X && p.Y == Y && p.C == C && p.GetType().Equals(GetType());
		}

		public override int GetHashCode()
		{
			// The product is truncated to int: X=2, Y=3, C=1.5 gives 9. Any point with C of 0
			// hashes to 0. Points that are Equals share X, Y and C, so they share a hash.
			return (int)(X * Y * C);
		}

		public static PointContour Add(PointContour left, PointContour right)
		{
			// The Add and Subtract overloads combine coordinates only; the result always has C of
			// 0 and the Cross symbol, whatever the inputs held.
			return new PointContour((left.X + right.X), (left.Y + right.Y), PointSymbolType.Cross);
		}


		public static PointContour Subtract(PointContour left, PointContour right)
		{
			return new PointContour((left.X - right.X), (left.Y - right.Y), PointSymbolType.Cross);
		}

        public static PointContour Add(PointContour pt, SizeF sz)
		{
			return new PointContour(pt.X + sz.Width, pt.Y + sz.Height, PointSymbolType.Cross);
		}


        public static PointContour Subtract(PointContour pt, SizeF sz)
		{
			return new PointContour(pt.X - sz.Width, pt.Y - sz.Height, PointSymbolType.Cross);
		}

		#endregion
	}

	/// <summary>
	/// 標記類別 - XPolygon
	/// </summary>
    [Serializable]
	public sealed class PolygonContour : ClosedContour
	{
		#region "Declaration"

		/// <summary>
		/// PosNum 1 means the body was hit. Values from 2 upward select vertex PosNum - 2, so 2 is
		/// Points[0].
		/// </summary>
		public enum PosType
		{
			None,
			Polygon
		}
		#endregion

		#region "Construction"

		public PolygonContour()
		{
			this.Points.Clear();
		}

		public PolygonContour(PointF[] Points)
		{
			this.Points.Clear();
			for (int i = 0; i < Points.Length; i++)
			{
				// Each PointF becomes a new PointContour with the default Cross symbol and C of 0.
				this.Points.Add(new PointContour(Points[i]));
			}
		}

		public PolygonContour(PointContour[] Points)
		{
			this.Points.Clear();
			// Adds the caller's PointContour instances themselves, so moving the polygon also
			// moves the caller's points.
			this.Points.AddRange(Points);
		}

		public PolygonContour(PolygonContour Polygon)
		{
			this.Points.Clear();
			// Copies each vertex through the PointContour copy constructor, so the clone shares no
			// points with the source.
			this.Points.AddRange(Polygon.Points.ConvertAll(p => new PointContour(p)));
		}
		#endregion

		#region "Methods"

		public override void Move(float Dx, float Dy)
		{
			if (this.Points.Count > 0)
			{
				for (int i = 0; i < this.Points.Count; i++)
				{
					this.Points[i].X += Dx;
					this.Points[i].Y += Dy;
				}
			}
		}

		/// <summary>
		/// Puts the first vertex at (Dx, Dy) and keeps the others at their offsets from it. For
		/// example, (0,0), (4,0), (4,3) moved to (10,10) become (10,10), (14,10), (14,13).
		/// </summary>
		public override void MoveTo(float Dx, float Dy)
		{
			switch (this.Points.Count)
			{
				case 0:
					break;

				case 1:
					this.Points[0].X = Dx;
					this.Points[0].Y = Dy;
					break;

				default:
					// The old first vertex is captured before the loop, because the loop
					// overwrites Points[0] before it computes the other offsets.
					float OldX = this.Points[0].X;
					float OldY = this.Points[0].Y;
					for (int i = 0; i < this.Points.Count; i++)
					{
						if (i == 0)
						{
							this.Points[i].X = Dx;
							this.Points[i].Y = Dy;
						}
						else
						{
							this.Points[i].X = Dx + (this.Points[i].X - OldX);
							this.Points[i].Y = Dy + (this.Points[i].Y - OldY);
						}
					}
					return;
			}
		}

		public override object Clone()
		{
			return new PolygonContour(this);
		}

		public override string ToString()
		{
			return "Polygon";
		}
		#endregion

		#region "Event"

		/// <summary>
		/// While Roi.IsAdding is set, a click appends a vertex to the last ROI item. Otherwise it
		/// starts a new polygon and marks both the item and the Roi as adding.
		/// </summary>
		internal static void MouseDown(ImageBox View)
		{
            if (View.Image != null)
            {
                PointF Point = View.ImagePosition;
				PointContour p;

				if (View.Roi.IsAdding)
				{
					p = new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross);
					((PolygonContour)View.Roi.Items[View.Roi.Count - 1].EditObj.obj).Points.Add(p);
				}
				else
				{
					// The two coincident points are the anchor and a loose vertex that MouseMove
					// drags. Each later click appends a new last vertex, which then becomes the
					// dragged one.
					PolygonContour polygon = new PolygonContour(new PointContour[]{
                        new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross),
                        new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross)});
					View.Roi.Add(polygon);
					View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
					View.Roi.Items[View.Roi.Count - 1].EditObj.Mode = Overlay.DrawingMode.DrawValue;
					View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
					View.Roi.IsAdding = true;
				}
			}
		}

		/// <summary>
		/// Only the first item marked IsAdding is considered. If it is not a polygon, the method
		/// returns without looking further.
		/// </summary>
		internal static void MouseMove(ImageBox View)
		{
            PointF Point = View.ImagePosition;
			for (int i = 0; i < View.Roi.Count; i++)
			{
				if (View.Roi.Items[i].IsAdding)
				{
					if (View.Roi.Items[i].Type != ROI.Contour.ContourType.Polygon)
						return;
					PolygonContour polygon = (PolygonContour)View.Roi.Items[i].EditObj.obj;
					polygon.Points[polygon.Points.Count - 1].X = Point.X;
					polygon.Points[polygon.Points.Count - 1].Y = Point.Y;
					View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
					return;
				}
			}
		}

		internal static void MouseMoveSelection(ImageBox View, int i)
		{
            PointF Point = View.ImagePosition;
            PointContour p = new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross);
			// PosNum 1 calls MoveTo, which places vertex 0 on the cursor and keeps the shape's
			// form. A higher code replaces vertex PosNum - 2 with a new point at the cursor, so
			// any other reference to the old vertex stops following it.
			if (View.Roi.Items[i].EditObj.PosNum == (int)PosType.Polygon)
			{
				View.Roi.Items[i].Shape.MoveTo(p.X, p.Y);
				View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
			}
			else if (View.Roi.Items[i].EditObj.PosNum > (int)PosType.Polygon)
			{
				((PolygonContour)View.Roi.Items[i].EditObj.obj).Points[View.Roi.Items[i].EditObj.PosNum - 2] = p;
				View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
			}
		}


		internal static bool CheckEx(ImageBox View, int i, PointF Point, ref bool OnRefresh)
		{
            // The cursor changes only for a body or vertex hit. The return value is IsScope
            // whatever the hit code is.
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
			if (View.Roi.Items[i].EditObj.PosNum == (int)PosType.Polygon)
			{
				View.Cursor = Cursors.SizeAll;
				OnRefresh = true;
			}
			else if (View.Roi.Items[i].EditObj.PosNum > (int)PosType.Polygon)
			{
				View.Cursor = Cursors.Cross;
				OnRefresh = true;
			}
			return View.Roi.Items[i].IsScope;
		}

		#endregion
	}

	/// <summary>
	/// 標記類別 - XPolyline
	/// </summary>
    [Serializable]
	public sealed class PolylineContour : OpenContour
	{

		#region "Declaration"

		public enum PosType
		{
			None,
			Polyline
		}
		#endregion

		#region "Construction"

		public PolylineContour()
		{
			this.Points.Clear();
		}

		public PolylineContour(PointContour[] Points)
		{
			// An empty array leaves Points as the base class built it, without clearing it.
			if (Points.Length > 0)
			{
				this.Points.Clear();
				this.Points.AddRange(Points);
			}
		}

		public PolylineContour(PolylineContour Polyline)
		{
			this.Points.Clear();
			// Copies every vertex, so the clone shares no points with the source.
			this.Points.AddRange(Polyline.Points.ConvertAll(p => new PointContour(p)));
		}
		#endregion

		#region "Methods"

		public override void Move(float Dx, float Dy)
		{
			if (this.Points.Count > 0)
			{
				for (int i = 0; i < this.Points.Count; i++)
				{
					this.Points[i].X += Dx;
					this.Points[i].Y += Dy;
				}
			}
		}

		/// <summary>
		/// Same rule as the polygon: vertex 0 goes to (Dx, Dy) and the rest keep their offsets from
		/// its old position.
		/// </summary>
		public override void MoveTo(float Dx, float Dy)
		{
			switch (this.Points.Count)
			{
				case 0:
					break;

				case 1:
					this.Points[0].X = Dx;
					this.Points[0].Y = Dy;
					break;

				default:
					float OldX = this.Points[0].X;
					float OldY = this.Points[0].Y;
					for (int i = 0; i < this.Points.Count; i++)
					{
						if (i == 0)
						{
							this.Points[i].X = Dx;
							this.Points[i].Y = Dy;
						}
						else
						{
							this.Points[i].X = Dx + (this.Points[i].X - OldX);
							this.Points[i].Y = Dy + (this.Points[i].Y - OldY);
						}
					}
					return;
			}
		}

		public override object Clone()
		{
			return new PolylineContour(this);
		}

		public override string ToString()
		{
			return "Polyline";
		}
		#endregion

		#region "Event"

		internal static void MouseDown(ImageBox View)
		{
			if (View.Image != null)
			{
                PointF Point = View.ImagePosition;
                PointContour p;

				if (View.Roi.IsAdding)
				{
					p = new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross);
					((PolylineContour)View.Roi.Items[View.Roi.Count - 1].EditObj.obj).Points.Add(p);
				}
				else
				{
					PolylineContour polyline = new PolylineContour(new PointContour[]{
                        new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross),
                        new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross)});
					View.Roi.Add(polyline);
					View.Roi.Items[View.Roi.Count - 1].EditObj.color = View.Roi.DefaultColor;
					View.Roi.Items[View.Roi.Count - 1].IsAdding = true;
					View.Roi.IsAdding = true;
				}
			}
		}

		/// <summary>
		/// Unlike the polygon version, this keeps searching past adding items of other types and
		/// drags the last vertex of the first adding polyline.
		/// </summary>
		internal static void MouseMove(ImageBox View)
		{
            PointF Point = View.ImagePosition;

			for (int i = 0; i < View.Roi.Count; i++)
			{
				if ((View.Roi.Items[i].IsAdding && (View.Roi.Items[i].Type == ROI.Contour.ContourType.Polyline)))
				{
					PolylineContour polygon = (PolylineContour)View.Roi.Items[i].EditObj.obj;
					polygon.Points[polygon.Points.Count - 1].X = Point.X;
					polygon.Points[polygon.Points.Count - 1].Y = Point.Y;
					View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
					return;
				}
			}
		}

		internal static void MouseMoveSelection(ImageBox View, int i)
		{
            PointF Point = View.ImagePosition;
            PointContour p = new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross);
			// Code 1 moves the whole line so vertex 0 sits on the cursor. Codes of 2 and above
			// replace vertex PosNum - 2.
			if (View.Roi.Items[i].EditObj.PosNum == (int)PosType.Polyline)
			{
				View.Roi.Items[i].Shape.MoveTo(p.X, p.Y);
				View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
			}
			else if (View.Roi.Items[i].EditObj.PosNum > (int)PosType.Polyline)
			{
				((PolylineContour)View.Roi.Items[i].EditObj.obj).Points[View.Roi.Items[i].EditObj.PosNum - 2] = p;
				View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
			}
		}

		internal static bool CheckEx(ImageBox View, int i, PointF Point, ref bool OnRefresh)
		{
            View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
			if (View.Roi.Items[i].EditObj.PosNum == (int)PosType.Polyline)
			{
				View.Cursor = Cursors.SizeAll;
				OnRefresh = true;
			}
			else if (View.Roi.Items[i].EditObj.PosNum > (int)PosType.Polyline)
			{
				View.Cursor = Cursors.Cross;
				OnRefresh = true;
			}
			return View.Roi.Items[i].IsScope;
		}

		#endregion
	}

	/// <summary>
	/// 標記類別 - XPositioning
	/// </summary>
    [Serializable]
	public class PositioningContour : PointContour
	{
		#region "Declaration"

		public enum PosType
		{
			None,
			Center,
			WidthLeft,
			WidthRight,
			HeightUp,
			HeightDown,
			WidthEdge,
			HeightEdge
		}

		/// <summary>
		/// Default and minimum 12; the Radius setter enforces the minimum.
		/// </summary>
		private float _Radius = 12;//指定格線的半徑大小，最小12像素以上

		/// <summary>
		/// Default 200; the LineLength setter ignores values under 100.
		/// </summary>
		private int _LineLength = 200;//指定格線的長度大小，最小100像素以上


		#endregion

		#region "Construction"

		/// <summary>
		/// Assigns through the properties, so out-of-range arguments keep the defaults: Radius 5
		/// stays 12, and LineLength 50 stays 200.
		/// </summary>
		public PositioningContour(float x, float y, float Radius, int LineLength)
		{
			X = x;
			Y = y;
			C = 0f;
			this.Radius = Radius;
			this.LineLength = LineLength;
		}

		public PositioningContour(float x, float y, float c, float Radius, int LineLength)
		{
			X = x;
			Y = y;
			C = c;
			this.Radius = Radius;
			this.LineLength = LineLength;
		}
		#endregion

		#region "Methods"
		/// <summary>
		/// 指定格線的半徑大小，最小12像素以上
		/// </summary>
		public float Radius
		{
			get { return _Radius; }
			set
			{
				// A value under 12 is ignored without an error, keeping the old radius.
				if (_Radius != value && value >= 12)
				{
					_Radius = value;
				}
			}
		}
		/// <summary>
		/// 指定格線的長度大小，最小100像素以上
		/// </summary>
		public int LineLength
		{
			get { return _LineLength; }
			set
			{
				if (_LineLength != value && value >= 100)
				{
					_LineLength = value;
				}
			}
		}

		public override object Clone()
		{
			return new PositioningContour(X, Y, C, Radius, LineLength);
		}

		/// <summary>
		/// 传回标记类别 - XPositioning
		/// </summary>
		public PointContour Point(PosType Type)
		{
			PointContour c = new PointContour();
			if (Type == PosType.Center)
			{
				c.X = X;
				c.Y = Y;
				c.C = C;
				return c;
			}

			if (Type == PosType.WidthLeft)
			{
				// WidthLeft and HeightDown sit Radius from the center, and WidthRight and HeightUp
				// sit LineLength + Radius away. The height handles start from base vector (0, -d)
				// instead of (d, 0).
				float d = Radius;
				double rad = Main.Angle(new PointContour() { X = d, Y = 0 });
				c.X = X + d * (float)Math.Cos(rad + (double)C / 180 * Math.PI);
				c.Y = Y + d * (float)Math.Sin(rad + (double)C / 180 * Math.PI);
				c.C = C;
				return c;
			}

			if (Type == PosType.WidthRight)
			{
				float d = LineLength + Radius;
				double rad = Main.Angle(new PointContour() { X = d, Y = 0 });
				c.X = X + d * (float)Math.Cos(rad + (double)C / 180 * Math.PI);
				c.Y = Y + d * (float)Math.Sin(rad + (double)C / 180 * Math.PI);
				c.C = C;
				return c;
			}

			if (Type == PosType.HeightUp)
			{
				float d = LineLength + Radius;
				double rad = Main.Angle(new PointContour() { X = 0, Y = -d });
				c.X = X + d * (float)Math.Cos(rad + (double)C / 180 * Math.PI);
				c.Y = Y + d * (float)Math.Sin(rad + (double)C / 180 * Math.PI);
				c.C = C;
				return c;
			}
			if (Type == PosType.HeightDown)
			{
				float d = Radius;
				double rad = Main.Angle(new PointContour() { X = 0, Y = -d });
				c.X = X + d * (float)Math.Cos(rad + (double)C / 180 * Math.PI);
				c.Y = Y + d * (float)Math.Sin(rad + (double)C / 180 * Math.PI);
				c.C = C;
				return c;
			}
			// None and the two edge types fall through to a point at (0,0) with C of 0.
			return c;
		}

		/// <summary>
		/// 传回标记类别 - XLine
		/// </summary>
		public LineContour Line(PosType Type)
		{
			// Each edge joins two handle points that lie on the same ray from the center. With
			// Radius 12 and LineLength 200 the segment runs from 12 to 212 away, so it is 200 long
			// and leaves a gap of Radius around the center.
			LineContour l = new LineContour();
			if (Type == PosType.WidthEdge)
			{
				l.Start = Point(PosType.WidthLeft);
				l.End = Point(PosType.WidthRight);
				return l;
			}
			if (Type == PosType.HeightEdge)
			{
				l.Start = Point(PosType.HeightDown);
				l.End = Point(PosType.HeightUp);
				return l;
			}
			return l;
		}
		#endregion

		#region "Event"

		internal static void MouseMoveSelection(ImageBox View, int i)
		{
			PositioningContour p = (PositioningContour)View.Roi.Items[i].EditObj.obj;
            PointF Point = View.ImagePosition;
			PointF PointOffset = View.ImagePositionOffset;

			PointContour Point2 = new PointContour(Point.X, Point.Y, PointContour.PointSymbolType.Cross);
			PositioningContour.PosType state = (PositioningContour.PosType)View.Roi.Items[i].EditObj.PosNum;

			// The center and edge codes drag the whole marker by the incremental offset, as
			// PointContour does. The WidthRight and HeightUp codes instead rotate the marker by
			// setting C.
			switch (state)
			{
				case PositioningContour.PosType.None:
					break;

				case PositioningContour.PosType.Center:
				case PositioningContour.PosType.WidthEdge:
				case PositioningContour.PosType.HeightEdge:
					View.Roi.Items[i].Shape.Move(Point.X - PointOffset.X, Point.Y - PointOffset.Y);
					PointOffset.X = Point.X;
					PointOffset.Y = Point.Y;
					View.ImagePositionOffset = PointOffset;
					View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
					break;

				case PositioningContour.PosType.WidthRight:
					PointContour dp = new PointContour()
					{
						X = Point2.X - p.X,
						Y = Point2.Y - p.Y
					};
					// Multiplying by 57.29577951308232 turns the radian angle of the cursor around
					// the center into degrees. C# % keeps the sign, so an angle of -30 stays -30
					// instead of becoming 330.
					p.C = (float)(Main.Angle(dp) * 57.29577951308232d) % 360;
					View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
					break;

				case PositioningContour.PosType.HeightUp:
					PointContour dp2 = new PointContour()
					{
						X = Point2.X - p.X,
						Y = Point2.Y - p.Y
					};
					// For the height handle, the cursor angle is shifted by 90 degrees before
					// wrapping, so C stays the angle that Point applies to both arms.
					p.C = (float)(Main.Angle(dp2) * 57.29577951308232d + 90) % 360;
					View.OnRoiChanged(View.Roi.Items[i], ROI.Contour.ContoursChangedAction.Change);
					break;
			}

		}

		internal static bool CheckEx(ImageBox View, int i, PointF Point, ref bool OnRefresh)
		{
            // Shape is cast straight to PositioningContour, so this must only be called for items
            // of that type.
            PositioningContour p = (PositioningContour)View.Roi.Items[i].Shape;
			View.Roi.Items[i].EditObj.PosNum = View.Roi.CheckDistance(i, Point);
			float value = 0;
			switch ((PositioningContour.PosType)View.Roi.Items[i].EditObj.PosNum)
			{
				case PositioningContour.PosType.None:
					break;
				case PositioningContour.PosType.WidthRight:
					value = p.C % 360;
					// C is mapped to one of four resize cursors in 45-degree bands. For example, C
					// = 90 gives 90 here and SizeWE, and 180 for HeightUp, giving SizeNS. Band
					// edges such as 22.5 take the earlier branch. A negative C matches no band and
					// leaves the cursor unchanged.
					if ((value >= 337.5 & value <= 360) | (value >= 0 & value <= 22.5) | (value >= 157.5 & value <= 202.5))
					{
						View.Cursor = Cursors.SizeNS;
					}
					else if ((value >= 22.5 & value <= 67.5) | (value >= 202.5 & value <= 247.5))
					{
						View.Cursor = Cursors.SizeNESW;
					}
					else if ((value >= 67.5 & value <= 112.5) | (value >= 247.5 & value <= 292.5))
					{
						View.Cursor = Cursors.SizeWE;
					}
					else if ((value >= 112.5 & value <= 157.5) | (value >= 292.5 & value <= 337.5))
					{
						View.Cursor = Cursors.SizeNWSE;
					}
					OnRefresh = true;
					break;

				case PositioningContour.PosType.HeightUp:
					// Uses C + 90 so that the height arm picks its cursor from its own direction.
					value = (p.C + 90) % 360;
					if ((value >= 337.5 & value <= 360) | (value >= 0 & value <= 22.5) | (value >= 157.5 & value <= 202.5))
					{
						View.Cursor = Cursors.SizeNS;
					}
					else if ((value >= 22.5 & value <= 67.5) | (value >= 202.5 & value <= 247.5))
					{
						View.Cursor = Cursors.SizeNESW;
					}
					else if ((value >= 67.5 & value <= 112.5) | (value >= 247.5 & value <= 292.5))
					{
						View.Cursor = Cursors.SizeWE;
					}
					else if ((value >= 112.5 & value <= 157.5) | (value >= 292.5 & value <= 337.5))
					{
						View.Cursor = Cursors.SizeNWSE;
					}
					OnRefresh = true;
					break;

				case PositioningContour.PosType.Center:
				case PositioningContour.PosType.WidthEdge:
				case PositioningContour.PosType.HeightEdge:

					// A body or edge hit shows the move cursor, which matches the drag that
					// MouseMoveSelection performs for these codes.
					View.Cursor = Cursors.SizeAll;
					OnRefresh = true;
					break;
			}
			return View.Roi.Items[i].IsScope;
		}
		#endregion

	}
}
