/*
 * A serializable tree node with a name, a depth level, an arbitrary value and a child list that
 * the constructor creates empty; TriggerAOI receives lists of these.
 */
using System;
using System.Collections.Generic;

namespace Emgu.CV.UI
{
    [Serializable]
    public class TreeNode
    {
        public string Name { get; set; }

        public int Level { get; set; }

        public object Value { get; set; }

        public List<TreeNode> Nodes { get; set; }

        public TreeNode(string Name, object Value, int Level = 0)
        {
            this.Name = Name;
            this.Level = Level;
            this.Value = Value;
            Nodes = new List<TreeNode>();
        }
    }
}
