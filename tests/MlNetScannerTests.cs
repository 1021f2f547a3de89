/*
 * These xUnit tests build input with Program.Encode and load it into MlNetScanner. They check that
 * sub item and root text edits reappear after the scanner's output is loaded into a fresh scanner.
 * They check that the tree cursor moves down, up and to the root, and is reset by new data. They
 * also check that data holding a disallowed type is rejected with a SerializationException naming
 * that type.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

public class MlNetScannerTests
{
    [Fact]
    public void SubItemEditSurvivesGetListViewItemData()
    {
        MlNetScanner scanner = new MlNetScanner();
        scanner.SetListViewItemData(Program.Encode(new ListViewItem(new[] { "a", "b", "c" })));
        // Index 1 is the second sub item, so only "b" changes and "a" and "c" must come back
        // unchanged.
        scanner.SetListViewItemSubItem(1, "B");
        MlNetScanner copy = new MlNetScanner();
        copy.SetListViewItemData(scanner.GetListViewItemData());
        Assert.Equal(3, copy.GetListViewItemSubItemCount());
        Assert.Equal("a", copy.GetListViewItemSubItem(0));
        Assert.Equal("B", copy.GetListViewItemSubItem(1));
        Assert.Equal("c", copy.GetListViewItemSubItem(2));
    }

    [Fact]
    public void CursorWalksTheTree()
    {
        TreeNode root = new TreeNode("root");
        // The tree is root with children a and b, and a has one child a1.
        root.Nodes.Add("a").Nodes.Add("a1");
        root.Nodes.Add("b");
        MlNetScanner scanner = new MlNetScanner();
        scanner.SetTreeNodeData(Program.Encode(root));
        Assert.True(scanner.IsRootNode());
        Assert.Equal(2, scanner.GetTreeNodeCount());
        scanner.SetSubNode(1);
        Assert.Equal("b", scanner.GetTreeNodeText());
        Assert.False(scanner.IsRootNode());
        // Returning from b to root lets the two SetSubNode(0) calls reach a and then a1.
        scanner.SetParentNode();
        scanner.SetSubNode(0);
        scanner.SetSubNode(0);
        Assert.Equal("a1", scanner.GetTreeNodeText());
        scanner.SetParentNode();
        Assert.Equal("a", scanner.GetTreeNodeText());
        scanner.SetSubNode(0);
        // Jumps straight to the root from a1, two levels down, in one call.
        scanner.SetRootNode();
        Assert.Equal("root", scanner.GetTreeNodeText());
        scanner.SetSubNode(0);
        // The cursor was on child a when new data was loaded, so the asserts show that loading
        // moves it to the new root.
        scanner.SetTreeNodeData(Program.Encode(new TreeNode("other")));
        Assert.True(scanner.IsRootNode());
        Assert.Equal("other", scanner.GetTreeNodeText());
    }

    [Fact]
    public void RootTextSurvivesGetTreeNodeData()
    {
        MlNetScanner scanner = new MlNetScanner();
        scanner.SetTreeNodeData(Program.Encode(new TreeNode("root", new[] { new TreeNode("a") })));
        scanner.SetTreeNodeText("ROOT");
        MlNetScanner copy = new MlNetScanner();
        copy.SetTreeNodeData(scanner.GetTreeNodeData());
        Assert.Equal("ROOT", copy.GetTreeNodeText());
    }

    [Fact]
    public void SettersRefuseUnlistedTypes()
    {
        ListViewItem item = new ListViewItem(new[] { "a", "b" });
        // The Uri is nested inside an otherwise ordinary ListViewItem, so the check must cover
        // nested objects, not only the top-level type.
        item.SubItems[1].Tag = new Uri("http://localhost/");
        Exception error = Assert.Throws<SerializationException>(() => new MlNetScanner().SetListViewItemData(Program.Encode(item)));
        Assert.Equal("Unexpected type in data: System.Uri", error.Message);
        // An ArrayList at the top level is refused by SetTreeNodeData, and the message gives the
        // full type name.
        error = Assert.Throws<SerializationException>(() => new MlNetScanner().SetTreeNodeData(Program.Encode(new ArrayList())));
        Assert.Equal("Unexpected type in data: System.Collections.ArrayList", error.Message);
    }
}
