/*
 * Holds one list item and one tree behind a COM dual interface, so script callers can save and
 * restore them as Base64 strings of BinaryFormatter data. SetListViewItemData or SetTreeNodeData
 * must run first, since the other members dereference the fields these fill. The tree is walked
 * with a single cursor, treeNode, moved by SetSubNode, SetParentNode and SetRootNode, while
 * rootTreeNode stays fixed for saving.
 */
using System;

using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
public class MlNetScanner
{
    private ListViewItem listViewItem = null;

    private TreeNode rootTreeNode = null;
    private TreeNode treeNode = null;

    /// <summary>
    /// Limits deserialization to the list and tree classes and the drawing types their styles
    /// carry; a type name that is unlisted or fails to resolve aborts Deserialize with
    /// SerializationException.
    /// </summary>
    private sealed class ListTreeBinder : SerializationBinder
    {
        private static readonly Type[] permittedTypes =
        {
            typeof(ListViewItem),
            typeof(ListViewItem.ListViewSubItem),
            typeof(ListViewItem.ListViewSubItem).GetNestedType("SubItemStyle", BindingFlags.NonPublic),
            typeof(TreeNode),
            typeof(OwnerDrawPropertyBag),
            typeof(System.Drawing.Color),
            typeof(System.Drawing.Font),
            typeof(System.Drawing.FontStyle),
            typeof(System.Drawing.GraphicsUnit)
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || Array.IndexOf(permittedTypes, type) < 0)
                throw new SerializationException("Unexpected type in data: " + typeName);
            return type;
        }
    }

    public MlNetScanner()
    {

    }

    public int GetListViewItemSubItemCount() { return listViewItem.SubItems.Count; }
    /// <summary>
    /// Indexes run from 0 to GetListViewItemSubItemCount minus one.
    /// </summary>
    public string GetListViewItemSubItem(int i) { return listViewItem.SubItems[i].Text; }
    public void SetListViewItemSubItem(int i, string value) { listViewItem.SubItems[i].Text = value;}

    public void SetListViewItemData(string value)
    {
          MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(value));
          BinaryFormatter binaryFormatter = new BinaryFormatter();
          binaryFormatter.Binder = new ListTreeBinder();
          listViewItem = (ListViewItem)binaryFormatter.Deserialize(memoryStream);
    }
    public string GetListViewItemData()
    {
        MemoryStream memoryStream = new MemoryStream();
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Serialize(memoryStream, listViewItem);
        // GetBuffer can return spare capacity past the data, so Position, which after Serialize
        // equals the bytes written, bounds the encoded range.
        return Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Position);
    }
    public string GetTreeNodeText() { return treeNode.Text; }
    public void SetTreeNodeText(string value) { treeNode.Text = value; }

    public int GetTreeNodeCount() { return treeNode.Nodes.Count; }    
    public void SetSubNode(int i) { treeNode = treeNode.Nodes[i]; }
    /// <summary>
    /// Climbing from the root leaves the cursor null, so callers can check IsRootNode first.
    /// </summary>
    public void SetParentNode() { treeNode = treeNode.Parent;}
    public void SetRootNode() { treeNode = rootTreeNode; }
    public bool IsRootNode() { return treeNode == rootTreeNode; }

    public void SetTreeNodeData(string value)
    {
          MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(value));
          BinaryFormatter binaryFormatter = new BinaryFormatter();
          binaryFormatter.Binder = new ListTreeBinder();
          rootTreeNode = (TreeNode)binaryFormatter.Deserialize(memoryStream);
          // Loading a new tree resets the cursor to its root.
          treeNode = rootTreeNode;
    }
    public string GetTreeNodeData()
    {
        MemoryStream memoryStream = new MemoryStream();
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        binaryFormatter.Serialize(memoryStream,rootTreeNode);
        return Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Position);
    }
}
