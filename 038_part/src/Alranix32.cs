/// <summary>
/// Declares two assembly-level attributes, each repeatable on one assembly, whose constructors take
/// a text argument but never store it.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
internal class AssemblyLabelAttribute : System.Attribute
{
    public AssemblyLabelAttribute(string text) { }
}

[System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
internal class AssemblyCommentAttribute : System.Attribute
{
    public AssemblyCommentAttribute(string text) { }
}
