/*
 * Reads the node library shipped with the tests and checks the parsed version, the validity of
 * every node, one known node's type and Result socket, and the option, node type and socket
 * direction lists. A second test checks that the copy constructor gives a copy whose nodes and
 * lists are separate from the original's.
 */
using System;
using System.IO;
using Xunit;
using ZenneTra.Logic;

namespace Tests
{
    public class NodeLibraryDataTests
    {
        static string ShippedLibrary()
        {
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Libraries", "0.001", "NodeLibrary.nib"));
        }

        [Fact]
        public void ReadsTheShippedLibrary()
        {
            var library = new NodeLibraryData(ShippedLibrary());

            Assert.Equal("0.001", library.version);
            // The node name is the failure message, so an invalid node is named in the report.
            Assert.All(library.nodes, node => Assert.True(node.IsValid(), node.nodeName));
            NodeInfo and = library.nodes.Find(node => node.nodeName == "a AND b");
            Assert.Equal(NodeType.Action, and.nodeType);
            AttributeInfo result = and.attributes.Find(attribute => attribute.name == "Result");
            Assert.Equal(SocketType.Attribute_Flag, result.type);
            Assert.Equal(SocketDirection.Out, result.direction);
            Assert.Contains(library.nodes, node => node.connectionOutSelectors.Exists(selector => selector.name == "y"));
            Assert.Equal(new[] { "Vector", "XYZ", "Object" }, library.options.Find(option => option.name == "VectorType").GetValues());
            // Both lists must hold exactly the enums' names, in declaration order.
            Assert.Equal(Enum.GetNames(typeof(NodeType)), library.nodeTypes.GetValues());
            Assert.Equal(Enum.GetNames(typeof(SocketDirection)), library.socketDirections.GetValues());
        }

        // The node library editor edits a copy and keeps the original to discard to.
        [Fact]
        public void CopySharesNothingWithTheOriginal()
        {
            var original = new NodeLibraryData(ShippedLibrary());
            var copy = new NodeLibraryData(original);

            copy.nodes[0].attributes[0].name = "changed";
            copy.categories.AddValue("New");

            // Distinct node objects, plus a nested rename and an added category that stay in the
            // copy, show that the copy does not share the original's nodes, attributes or lists.
            Assert.NotSame(original.nodes[0], copy.nodes[0]);
            Assert.NotEqual("changed", original.nodes[0].attributes[0].name);
            Assert.DoesNotContain("New", original.categories.GetValues());
            Assert.Contains("New", copy.categories.GetValues());
        }
    }
}
