/*
 * Builds a ListViewItem and a TreeNode from the command-line arguments and encodes each with
 * Encode into base64 BinaryFormatter data for an MlNetScanner. It edits each through the scanner,
 * then loads the scanner's output into a second scanner, so the printout shows whether the edits
 * survived the round trip. PrintTree moves the scanner's node cursor down with SetSubNode and back
 * up with SetParentNode.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

// Does the COM caller's part: hands MlNetScanner base64 data, edits it and reads it back.
public static class Program
{
    public static int Main(string[] args)
    {
        // Without arguments the item would be empty and args[0] would throw, so the program exits
        // with code 1 instead.
        if (args.Length == 0)
        {
            Console.WriteLine("Usage: mono Example.exe TEXT [TEXT ...]");
            return 1;
        }
        MlNetScanner scanner = new MlNetScanner();
        scanner.SetListViewItemData(Encode(new ListViewItem(args)));
        // Uppercases sub item 0 (for example "abc" becomes "ABC") before the data is read back, so
        // the copy shows whether the edit persisted.
        scanner.SetListViewItemSubItem(0, args[0].ToUpper());
        MlNetScanner copy = new MlNetScanner();
        copy.SetListViewItemData(scanner.GetListViewItemData());
        int count = copy.GetListViewItemSubItemCount();
        Console.WriteLine("List item, " + count + " sub items:");
        for (int i = 0; i < count; i++)
            Console.WriteLine("  " + copy.GetListViewItemSubItem(i));

        TreeNode root = new TreeNode("root");
        foreach (string arg in args)
            root.Nodes.Add(arg);
        scanner.SetTreeNodeData(Encode(root));
        Console.WriteLine("Tree:");
        PrintTree(scanner, 1);
        scanner.SetTreeNodeText("ROOT");
        copy = new MlNetScanner();
        copy.SetTreeNodeData(scanner.GetTreeNodeData());
        Console.WriteLine("Root after edit: " + copy.GetTreeNodeText());
        return 0;
    }

    static void PrintTree(MlNetScanner scanner, int depth)
    {
        // Indents two spaces per level. The root is printed at depth 1, so it has 2 spaces and its
        // children have 4.
        Console.WriteLine(new string(' ', 2 * depth) + scanner.GetTreeNodeText());
        for (int i = 0; i < scanner.GetTreeNodeCount(); i++)
        {
            scanner.SetSubNode(i);
            PrintTree(scanner, depth + 1);
            // Pairs each SetSubNode with a return, so the next index is resolved against this node
            // and not against the child just visited.
            scanner.SetParentNode();
        }
    }

    // Encodes as a Windows Forms program would; TreeNodes in the .NET Framework's layout (see README).
    public static string Encode(object value)
    {
        StreamingContext context = new StreamingContext(StreamingContextStates.All);
        SurrogateSelector selector = new SurrogateSelector();
        // Makes every TreeNode in the graph, at any depth, go through TreeNodeSurrogate instead of
        // its own serialization.
        selector.AddSurrogate(typeof(TreeNode), context, new TreeNodeSurrogate());
        MemoryStream memoryStream = new MemoryStream();
        new BinaryFormatter(selector, context).Serialize(memoryStream, value);
        return Convert.ToBase64String(memoryStream.ToArray());
    }

    private sealed class TreeNodeSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            TreeNode node = (TreeNode)obj;
            info.AddValue("Text", node.Text);
            info.AddValue("ChildCount", node.Nodes.Count);
            for (int i = 0; i < node.Nodes.Count; i++)
                info.AddValue("children" + i, node.Nodes[i], typeof(TreeNode));
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Only Encode uses this surrogate, and it only serializes, so the reading direction is
            // never reached here.
            throw new NotSupportedException();
        }
    }
}
