namespace msclr.interop
{
    /// <summary>
    /// Base of the nodes a marshal_context keeps in its clean-up list (UnmanagedString,
    /// NativePointerOwner); each node frees what it holds when disposed.
    /// </summary>
    abstract class context_node_base
    {
    }
}
