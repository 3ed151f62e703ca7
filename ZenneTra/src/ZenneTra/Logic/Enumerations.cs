namespace ZenneTra.Logic
{
    // The kind of a library node; stored by number in NodeLibrary.nib.
    public enum NodeType
    {
        /// <summary>
        /// The numbers are what the library file stores. Changing one changes the kind of every
        /// saved entry that uses it.
        /// </summary>
        Event = 0,
        Action = 1,
        Variable = 2,
        Comment = 3,
        Getter = 4
    }

    // The data a node socket carries; stored by number in NodeLibrary.nib.
    public enum SocketType
    {
        /// <summary>
        /// Connection, Flow and Attribute carry no value, and Socket.CreateAttribute throws for
        /// them.
        /// </summary>
        Connection = 0,
        Attribute_Number = 1,
        Attribute_Text = 2,
        Attribute_Flag = 3,
        Attribute_Object = 4,
        Attribute_Vector = 5,
        Attribute_Enumerable = 6,
        Attribute_Color = 7,
        Attribute_Asset = 8,
        Attribute_Options = 9,
        Flow = 10,
        Attribute = 11
    }

    // Whether a socket is read by its node, written by it, or is a variable's value; stored by number in NodeLibrary.nib.
    public enum SocketDirection
    {
        In = 0,
        Out = 1,
        Variable = 2
    }
}
