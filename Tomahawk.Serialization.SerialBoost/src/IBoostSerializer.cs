using System;
using Tomahawk.Serialization.SerialBoost.IO;

namespace Tomahawk.Serialization.SerialBoost
{
    /// <summary>
    /// A binary serializer for one type. BoostSerializer implements it; SerialBoost finds the
    /// serializer of a type through getBoostSerializer.
    /// </summary>
    public interface IBoostSerializer
    {
        /// <summary>
        /// Full name of the serialized type, without assembly part (nested types may be dotted).
        /// </summary>
        String TypeName { get; }

        /// <summary>
        /// Creates the instance that DeserializeInner fills.
        /// </summary>
        object CreateInstance();

        /// <summary>
        /// Writes a root object (no type name before it).
        /// </summary>
        void Serialize(object obj2Serialize, EndianBinaryWriter binW);

        /// <summary>
        /// Writes the fields of an object.
        /// </summary>
        void SerializeInner(object obj2Serialize, EndianBinaryWriter binW);

        /// <summary>
        /// Reads the fields written by SerializeInner into targetObj.
        /// </summary>
        void DeserializeInner(EndianBinaryReader binR, object targetObj);

        /// <summary>
        /// Reads a root object written by Serialize.
        /// </summary>
        object Deserialize(EndianBinaryReader binR);
    }
}
