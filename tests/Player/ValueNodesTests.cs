/*
 * Plays projects built from value nodes (arithmetic and comparisons, flags, vectors, text,
 * variables and saved data) and checks the text each node leaves on its sockets, the label a flow
 * ends up writing, and what lands in PlayerPrefs. Most tests feed outputs into later inputs with
 * Wire, order the flow with Chain or branch it with Then on a named socket, play for three frames
 * and then read sockets from the played node table. A shared label widget that starts as "before"
 * makes branch outcomes visible: its text changes only if the flow reaches the final Set Text. One
 * test calls the Expressions parsers directly, without playing anything.
 */
using System.Globalization;
using System.Linq;
using GalvoVo;
using UnityEngine;
using Xunit;
using static Tests.ProjectBuilder;

namespace Tests
{
    // The value node groups (numbers and comparisons, flags, vectors, text, variables, saved data) played from the player's start.
    [Collection("server")]
    public class ValueNodesTests
    {
        readonly ServerFixture server;
        public ValueNodesTests(ServerFixture server) { this.server = server; }

        // A socket's value in the played flow (a variable node's sockets are those of the variable it shows).
        static string Data(NodeData node, string socket) { return PlatformManager.nodes[node.nodeGuid].FindSocketByName(socket).data; }

        /// <summary>
        /// Builds a visible 2D text widget, 200 by 50 and centred, whose text starts as "before",
        /// so a test can tell whether its last Set Text ran.
        /// </summary>
        static WidgetData Label(ProjectBuilder project)
        {
            return project.Widget("Widget2DText", "Label", ("object", "visible", "true"), ("position", "Anchor", "MiddleCenter"), ("position", "x", "0"), ("position", "y", "0"),
                ("rotation", "rotation", "0"), ("scale", "scale x", "200"), ("scale", "scale y", "50"), ("text", "text", "before"));
        }

        /// <summary>
        /// Reads the text shown by the played label's UnityEngine.UI.Text component rather than the
        /// widget data, so it reflects what the flow wrote during play.
        /// </summary>
        static string Text(WidgetData label) { return Player.Object<Text2DObject>(label).GetComponent<UnityEngine.UI.Text>().text; }

        [Fact]
        public void NumbersAndComparisons()
        {
            var project = new ProjectBuilder();
            var label = Label(project);
            var start = project.Node("On Start");
            // Worked chain through the wires below: 7.5 + 2.5 = 10, then 10 - 4 = 6, 6 × 1.5 = 9
            // and 9 / 4 = 2.25. Results are written without trailing zeros, so 10 reads as "10".
            var add = project.Node("Add", ("A", "7.5"), ("B", "2.5"));
            var sub = project.Node("Subtract", ("B", "4"));
            var mul = project.Node("Multiply", ("B", "1.5"));
            var div = project.Node("Divide", ("B", "4"));
            // 7 mod 2.5 leaves 2, and 2 to the power -1 gives 0.5, so a negative exponent must
            // work.
            var mod = project.Node("Mod", ("A", "7"), ("B", "2.5"));
            var pow = project.Node("Power", ("Base", "2"), ("Exponent", "-1"));
            var abs = project.Node("Abs", ("Number", "-3.5"));
            var floor = project.Node("Floor", ("Number", "2.7"));
            var ceil = project.Node("Ceiling", ("Number", "2.2"));
            // The average of 1 and 4 is 2.5; Root of 27 with Power 3 is the cube root, 3.
            var avg = project.Node("Avg", ("Number_a", "1"), ("Number_b", "4"));
            var root = project.Node("Root", ("Value", "27"), ("Power", "3"));
            var random = project.Node("Random Number", ("Minimum", "5"), ("Maximum", "6"));
            // Branch path: 2.25 > 2 takes y, the cube root 3 = 3 takes y, and the remainder 2 < 1
            // is false, so it takes n to Set Text. Any other path leaves the label at "before".
            var greater = project.Node("A > B?", ("B", "2"));
            var equal = project.Node("A = B?", ("B", "3"));
            var less = project.Node("A < B?", ("B", "1"));
            var done = project.Node("Set Text", ("Object", label.guid), ("Text", "branches"));
            // Chain sets the order and the Wire calls only feed values; every wired source runs
            // earlier in the chain than the node that reads it.
            Chain(start, add, sub, mul, div, mod, pow, abs, floor, ceil, avg, root, random, greater);
            Then(greater, equal, "y");
            Then(equal, less, "y");
            Then(less, done, "n");
            Wire(add, "Result", sub, "A");
            Wire(sub, "Result", mul, "A");
            Wire(mul, "Result", div, "A");
            Wire(div, "Result", greater, "A");
            Wire(root, "Result", equal, "A");
            Wire(mod, "Remainder", less, "A");

            Player.Play(server, project);
            Engine.RunFrames(3);

            Assert.Equal(new[] { "10", "6", "9", "2.25", "2", "0.5", "3.5", "2", "3", "2.5", "3" },
                new[] { Data(add, "Result"), Data(sub, "Result"), Data(mul, "Result"), Data(div, "Result"), Data(mod, "Remainder"), Data(pow, "Result"),
                    Data(abs, "Result"), Data(floor, "Result"), Data(ceil, "Result"), Data(avg, "Result"), Data(root, "Result") });
            float r = float.Parse(Data(random, "Result"));
            // Only the range is checked, with both ends included.
            Assert.InRange(r, 5f, 6f);
            Assert.Equal("branches", Text(label));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Flags()
        {
            var project = new ProjectBuilder();
            var label = Label(project);
            var start = project.Node("On Start");
            // Worked values: Set writes "true" in lower case, while the logic nodes write
            // "True"/"False". Toggling true gives False, true AND False is False, true OR False is
            // True, and true XOR the fixed b of true is False.
            var set = project.Node("Set Flag", ("Flag", "True"));
            var toggle = project.Node("Toggle Flag");
            var and = project.Node("a AND b");
            var or = project.Node("a OR b");
            var xor = project.Node("a XOR b", ("b", "true"));
            // Is True? reads the OR result, True, so it takes y; Flag To Text then turns the AND
            // result into "False", which becomes the label text.
            var isTrue = project.Node("Is True?");
            var toText = project.Node("Flag To Text");
            var setText = project.Node("Set Text", ("Object", label.guid));
            Chain(start, set, toggle, and, or, xor, isTrue);
            Then(isTrue, toText, "y");
            Then(toText, setText);
            Wire(set, "Set", toggle, "Source");
            Wire(set, "Set", and, "a");
            Wire(toggle, "Output", and, "b");
            Wire(set, "Set", or, "a");
            Wire(toggle, "Output", or, "b");
            Wire(set, "Set", xor, "a");
            Wire(or, "Result", isTrue, "Source");
            Wire(and, "Result", toText, "Flag");
            Wire(toText, "Text", setText, "Text");

            Player.Play(server, project);
            Engine.RunFrames(3);

            Assert.Equal(new[] { "true", "False", "False", "True", "False" }, new[] { Data(set, "Set"), Data(toggle, "Output"), Data(and, "Result"), Data(or, "Result"), Data(xor, "Result") });
            Assert.Equal("False", Text(label));
            Assert.Empty(Engine.Exceptions);
        }

        // Played on a machine whose culture writes decimal commas (the player reads and writes its values culture-free).
        [Fact]
        public void Vectors()
        {
            // The culture is saved and swapped before the project is built, so both building and
            // playing run under de-DE. There, a comma is the decimal separator, and culture-aware
            // parsing would misread inputs such as "0.5" or "-1.25".
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var project = new ProjectBuilder();
            var label = Label(project);
            var start = project.Node("On Start");
            var xyz = project.Node("Set Vector XYZ", ("X", "1"), ("Y", "2"), ("Z", "3"));
            var set = project.Node("Set Vector", ("VectorType", "Vector"));
            // Worked vector math: (1, 2, 3) plus (0.5, 0, -1.25) is (1.5, 2, 1.75); minus (1, 0,
            // 0) it is (0.5, 2, 1.75), which also becomes the label text.
            var add = project.Node("Vector Add", ("VectorType", "XYZ"), ("X", "0.5"), ("Y", "0"), ("Z", "-1.25"));
            var sub = project.Node("Vector Substruct", ("VectorType", "Vector"), ("Vector2", "(1.0, 0.0, 0.0)"));
            // X cross Y is Z, (0, 0, 1); (1, 2, 3) dot (4, 5, 6) is 4 + 10 + 18 = 32; the distance
            // from (1, 2, 3) to (1, 2, 7) is 4; the 3-4-0 vector has magnitude 5; normalizing (0,
            // 0, 2.5) gives (0, 0, 1).
            var cross = project.Node("Cross", ("Vector1", "(1.0, 0.0, 0.0)"), ("Vector2", "(0.0, 1.0, 0.0)"));
            var dot = project.Node("Dot", ("Vector2", "(4.0, 5.0, 6.0)"));
            var distance = project.Node("Distance", ("Vector2", "(1.0, 2.0, 7.0)"));
            var magnitude = project.Node("Magnitude", ("Vector", "(3.0, 4.0, 0.0)"));
            var normalize = project.Node("Normalize", ("Vector", "(0.0, 0.0, 2.5)"));
            var toText = project.Node("Vector To Text");
            var setText = project.Node("Set Text", ("Object", label.guid));
            Chain(start, xyz, set, add, sub, cross, dot, distance, magnitude, normalize, toText, setText);
            // Set Vector XYZ writes into a variable node named position, and a second node for the
            // same variable, with an empty default, feeds Set Vector. The (1, 2, 3) read from
            // set's To shows the value passed through the variable by name.
            Wire(xyz, "Set", project.Variable("Vector", "position", "(0.0, 0.0, 0.0)"), "Vector");
            Wire(project.Variable("Vector", "position", ""), "Vector", set, "From");
            Wire(set, "To", add, "Vector1");
            Wire(add, "Result", sub, "Vector1");
            Wire(xyz, "Set", dot, "Vector1");
            Wire(xyz, "Set", distance, "Point1");
            Wire(sub, "Result", toText, "Vector");
            Wire(toText, "Text", setText, "Text");

            // Play runs inside try so the finally below restores the culture even if play throws;
            // the asserts then run under the original culture.
            try
            {
                Player.Play(server, project);
                Engine.RunFrames(3);
            }
            finally { CultureInfo.CurrentCulture = culture; }

            Assert.Equal(new[] { "(1.0000, 2.0000, 3.0000)", "(1.0000, 2.0000, 3.0000)", "(1.5000, 2.0000, 1.7500)", "(0.5000, 2.0000, 1.7500)", "(0.0000, 0.0000, 1.0000)", "32", "4", "5", "(0.0000, 0.0000, 1.0000)" },
                new[] { Data(xyz, "Set"), Data(set, "To"), Data(add, "Result"), Data(sub, "Result"), Data(cross, "Result"), Data(dot, "Result"), Data(distance, "Distance"),
                    Data(magnitude, "Magnitude"), Data(normalize, "NormalizedVector") });
            Assert.Equal("(0.5000, 2.0000, 1.7500)", Text(label));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Texts()
        {
            var project = new ProjectBuilder();
            var label = Label(project);
            var start = project.Node("On Start");
            // "Hello, World" has World at zero-based index 7, so Find gives 7 and Substring from 7
            // for 5 gives "World"; the text is 12 characters long and contains "lo, W".
            var combine = project.Node("Combine Texts", ("Text 1", "Hello, "), ("Text 2", "World"));
            var find = project.Node("Find In Text", ("Lookfor", "World"));
            // Replace reads the phrase variable, and the asserted "a+b+c" is read from that
            // variable node, so the replacement must land in the variable itself.
            var replace = project.Node("Replace In Text", ("From", "-"), ("To", "+"));
            var contains = project.Node("Text Contains?", ("LookFor", "lo, W"));
            var substring = project.Node("Text Substring", ("From", "7"), ("Amount", "5"));
            // With Sensitive set to False, "World" and "world" compare as equal.
            var compare = project.Node("Compare Text", ("b", "world"), ("Sensitive", "False"));
            var length = project.Node("Get Text Length");
            var empty = project.Node("Text Empty?", ("Source", ""));
            var toNumber = project.Node("Text To Number", ("Text", "12.5"));
            // Text To Number gives 12.5; To Text in Number mode writes it back as "12.5" and
            // reports its length, 4.
            var toText = project.Node("To Text", ("Type", "Number"));
            var fromText = project.Node("From Text", ("Type", "Vector"), ("TextFrom", "(1.0, 2.0, 3.0)"));
            // With Caps set to False, the id may hold only lower-case letters and digits, as the
            // pattern below checks.
            var randomId = project.Node("Random Id", ("Length", "8"), ("Caps", "False"));
            var setText = project.Node("Set Text", ("Object", label.guid));
            Chain(start, combine, find, replace, contains, substring, compare, length, empty, toNumber, toText, fromText, randomId, setText);
            // All four nodes that inspect the combined text read it through their Source socket.
            foreach (var node in new[] { find, contains, substring, length })
                Wire(combine, "Result", node, "Source");
            Wire(substring, "Result", compare, "a");
            Wire(toNumber, "Number", toText, "Number");
            Wire(combine, "Result", setText, "Text");
            var phrase = project.Variable("Text", "phrase", "a-b-c");
            Wire(phrase, "Text", replace, "Source");

            Player.Play(server, project);
            Engine.RunFrames(3);

            Assert.Equal(new[] { "Hello, World", "7", "a+b+c", "True", "World", "True", "12", "True", "12.5", "12.5", "4", "(1.0000, 2.0000, 3.0000)" },
                new[] { Data(combine, "Result"), Data(find, "Result"), Data(phrase, "Text"), Data(contains, "Result"), Data(substring, "Result"), Data(compare, "Result"),
                    Data(length, "Length"), Data(empty, "Result"), Data(toNumber, "Number"), Data(toText, "Result"), Data(toText, "Length"), Data(fromText, "Vector") });
            Assert.Matches("^[a-z0-9]{8}$", Data(randomId, "Result"));
            Assert.Equal("Hello, World", Text(label));
            Assert.Empty(Engine.Exceptions);
        }

        // Variables are shared between the nodes that show them: one node writes a variable, another node of the same name reads it.
        [Fact]
        public void Variables()
        {
            var project = new ProjectBuilder();
            var label = Label(project);
            var start = project.Node("On Start");
            // The score variable starts at 5, but Set Number writes 41 into it before Add reads it
            // through a second node of the same name, so Add gives 42; 6 would mean the default
            // was read.
            var number = project.Variable("Number", "score", "5");
            var text = project.Variable("Text", "name", "");
            // Colors go in as "(r, g, b, a)" text but come back in the engine's "RGBA(...)" form
            // with three decimals, both on the variable and on the Set Color that copies it.
            var color = project.Variable("Color", "tint", "(1.000, 1.000, 1.000, 1.000)");
            var obj = project.Variable("Object", "target", "");
            var option = project.Variable("Option", "mode", "");
            var setNumber = project.Node("Set Number", ("Number", "41"));
            var add = project.Node("Add", ("B", "1"));
            var setTextVar = project.Node("Set Text Variable", ("Text", "Ann"));
            var setColor = project.Node("Set Color", ("From", "(1.000, 0.500, 0.000, 1.000)"));
            var copyColor = project.Node("Set Color");
            var setObject = project.Node("Set Object", ("Source", label.guid));
            var setOption = project.Node("Set Option", ("From", "Fast"));
            var sameType = project.Node("Compare Objects Type", ("Object 2", label.guid));
            // "Fast" against "fast" must take y, as must the type comparison of the label with
            // itself; only then does the final Set Text reach the label through the target
            // variable and write "Ann".
            var sameOption = project.Node("Compare Options", ("OptionB", "fast"));
            var setText = project.Node("Set Text");
            Chain(start, setNumber, add, setTextVar, setColor, copyColor, setObject, setOption, sameType);
            Then(sameType, sameOption, "y");
            Then(sameOption, setText, "y");
            Wire(setNumber, "Set", number, "Number");
            Wire(project.Variable("Number", "score", ""), "Number", add, "A");
            // Set Text Variable writes Ann into the name variable through this extra node, and the
            // text node made above, with its empty default, carries the value to Set Text.
            Wire(setTextVar, "Target", project.Variable("Text", "name", ""), "Text");
            Wire(setColor, "To", color, "Color");
            Wire(project.Variable("Color", "tint", ""), "Color", copyColor, "From");
            Wire(setObject, "Target", obj, "Object");
            Wire(setOption, "To", option, "Option");
            // One node for target feeds both the type comparison and Set Text's Object, so the
            // label that gets written is the object stored by Set Object.
            var objectShown = project.Variable("Object", "target", "");
            Wire(objectShown, "Object", sameType, "Object 1");
            Wire(project.Variable("Option", "mode", ""), "Option", sameOption, "OptionA");
            Wire(objectShown, "Object", setText, "Object");
            Wire(text, "Text", setText, "Text");

            Player.Play(server, project);
            Engine.RunFrames(3);

            Assert.Equal("42", Data(add, "Result"));
            Assert.Equal("RGBA(1.000, 0.500, 0.000, 1.000)", Data(color, "Color"));
            Assert.Equal("RGBA(1.000, 0.500, 0.000, 1.000)", Data(copyColor, "To"));
            Assert.Equal("Ann", Text(label));
            Assert.Empty(Engine.Exceptions);
        }

        // The text formats that values travel in: the engine's Color/Vector3 ToString and the Creator's "(r, g, b, a)" read back whole.
        [Fact]
        public void ExpressionsReadTheWrittenFormats()
        {
            // 0.5, 1.25 and -2 are exact in binary and survive three or four decimals, so these
            // round trips can be compared with exact equality.
            var orange = new Color(1f, 0.5f, 0f, 1f);
            Assert.Equal(orange, Expressions.StringToColor(orange.ToString("F3")));
            // StringToColor reads both the engine's "RGBA(...)" text and the bare "(r, g, b, a)"
            // form.
            Assert.Equal(orange, Expressions.StringToColor("(1.000, 0.500, 0.000, 1.000)"));
            var v = new Vector3(1.25f, -2f, 3f);
            Assert.Equal(v, Expressions.StringToVector3(v.ToString("F4")));
            // Text that is not a vector reads as the zero vector, and an empty string read as a
            // color gives white.
            Assert.Equal(Vector3.zero, Expressions.StringToVector3("none"));
            Assert.Equal(Color.white, Expressions.StringToColor(""));
        }

        // Saved data is kept in PlayerPrefs under the project's guid and read back by the Load nodes.
        [Fact]
        public void SaveAndLoad()
        {
            var project = new ProjectBuilder();
            var start = project.Node("On Start");
            // Each save goes to PlayerPrefs under the project guid, an underscore and its key, so
            // the keys n, t, f, v, c and d are kept per project.
            var saves = new[] {
                project.Node("Save Number", ("Value", "3.5"), ("Key", "n")), project.Node("Save Text", ("Value", "hi"), ("Key", "t")),
                project.Node("Save Flag", ("Value", "True"), ("Key", "f")), project.Node("Save Vector", ("Value", "(1.0, 2.0, 3.0)"), ("Key", "v")),
                project.Node("Save Color", ("Value", "(0.200, 0.400, 0.600, 1.000)"), ("Key", "c")),
                project.Node("Save Data", ("DataType", "Vector"), ("Vector", "(4.0, 5.0, 6.0)"), ("Key", "d")) };
            var loads = new[] {
                project.Node("Load Number", ("Key", "n")), project.Node("Load Text", ("Key", "t")), project.Node("Load Flag", ("Key", "f")),
                project.Node("Load Vector", ("Key", "v")), project.Node("Load Color", ("Key", "c")), project.Node("Load Data", ("DataType", "Vector"), ("Key", "d")) };
            // The chain runs every save before the first load, so each load finds its key already
            // written.
            Chain(new[] { start }.Concat(saves).Concat(loads).ToArray());

            Player.Play(server, project);
            Engine.RunFrames(3);

            // Stored forms differ by type: the number, text, flag and vector keep their input
            // text, while the color is rewritten in RGBA form and Save Data writes its vector with
            // four decimals. A missing key reads as null and fails the comparison.
            Assert.Equal(new[] { "3.5", "hi", "True", "(1.0, 2.0, 3.0)", "RGBA(0.200, 0.400, 0.600, 1.000)", "(4.0000, 5.0000, 6.0000)" },
                new[] { "n", "t", "f", "v", "c", "d" }.Select(k => PlayerPrefs.GetString(project.Data.guid + "_" + k, null)));
            // Each load must return exactly the stored text; Load Data, the sixth node, outputs on
            // Vector, while the others use Value.
            Assert.Equal(new[] { "3.5", "hi", "True", "(1.0, 2.0, 3.0)", "RGBA(0.200, 0.400, 0.600, 1.000)", "(4.0000, 5.0000, 6.0000)" },
                loads.Select((l, i) => Data(l, i == 5 ? "Vector" : "Value")));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
