/*
 * Contract for objects that write themselves to a file stream and read themselves back.
 */
using System.IO;

namespace Tomahawk.Runtime.Storage
{
    public interface ISerializable
    {
        void WriteToFile(FileStream stream);
        void ReadFromFile(FileStream stream);
    }
}
