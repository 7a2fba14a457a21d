namespace ZensaTro
{
  /// <summary>
  /// The range of QuavoTor major versions this add-in works with, both ends included.
  /// </summary>
  static class Resource
  {
    internal const string QUAVOTOR_MINVER = "15";
    internal const string QUAVOTOR_MAXVER = "30";
  }
}
