/*
 * Abstracts turning a JSON string into an instance of a requested type.
 */
namespace RecipientService
{
    public interface ISerializerExternal
    {
        T DeserializeJSON<T>(string jsonString);
    }
}
