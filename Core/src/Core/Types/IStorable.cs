/*
 * Contract for turning an object into a string and restoring it; Decode reports whether it
 * succeeded.
 */
namespace Core.Types
{
    public interface IStorable
    {
        string Encode();
        bool Decode(string str);
    }
}
