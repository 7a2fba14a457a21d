/*
 * Adapts an Office 365 group to IFriend: Id and Name are set once by the constructor, while
 * FirstName, LastName, Organization and Label always return empty strings.
 */
namespace IMService.Office365
{
  public class Office365Group : IFriend
  {
    string _id;
    string _name;

    public Office365Group(string id, string name)
    {
      _id = id;
      _name = name;
    }

    public string Id { get { return _id; } }
    public string Name { get { return _name; } }

    public string FirstName { get { return string.Empty; } }
    public string LastName { get { return string.Empty; } }
    public string Organization { get { return string.Empty; } }
    public string Label { get { return string.Empty; } }
  }
}
