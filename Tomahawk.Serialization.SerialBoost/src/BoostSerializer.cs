using System;
using Tomahawk.Serialization.SerialBoost.IO;

namespace Tomahawk.Serialization.SerialBoost
{
    /// <summary>
    /// All boost serializers should derive from this class.
    /// Implementations of this class is responsible for creating a binary serializer for a specific type.
    /// Every implementaion should provide deserialization methods.
    /// This base class adds care for generic serialization of classes (Writing type names for instances of object fields)
    /// </summary>
    public abstract class BoostSerializer : IBoostSerializer
    {
        /// <summary>
        /// This abstract parameter should be the full type name of the class being serialized.
        /// If your classname is Tomahawk.Player.TestPlayer then this property should return
        /// "Tomahawk.Player.TestPlayer, Tomahawk.Player".
        /// At deserialization time the type name of the deserialized is compared to the type name in the serializer.
        /// </summary>
        public abstract String TypeName{ get;}

        /// <summary>
        /// This abstract parameter should be the short type name of the class being serialized.
        /// If your classname is Tomahawk.Player.TestPlayer  this property should return typeof(Tomahawk.Player.TestPlayer).ToString();
        /// At serializetion time the type name of the serializer is looked up with this short type name.
        /// </summary>
        public abstract String ShortTypeName{ get;}

        #region IBoostSerializer Members

        /// <summary>
        /// Creates an instance that the deserializer then modifies to represent the serialized object.
        /// </summary>
        /// <returns></returns>
        public abstract object CreateInstance();

        /// <summary>
        /// Serializes the object to the binary stream with endianess respected.
        /// </summary>
        /// <param name="obj2Serialize"></param>
        public abstract void Serialize(object obj2Serialize, EndianBinaryWriter binW);

        /// <summary>
        /// Serializes and object field (when serializing a class that has this class as a property)
        /// (not as a root class) the serialization format for field objects differs. It should not be escaped by the ---class_name--- sequence.
        /// </summary>
        /// <param name="obj2Serialize"></param>
        /// <param name="binW"></param>
        /// <remarks>Serializers generated for reading only don't write: they throw.</remarks>
        public virtual void SerializeInner(object obj2Serialize, EndianBinaryWriter binW)
        {
            throw new NotSupportedException(this.TypeName + " has no write side");
        }

        /// <summary>
        /// Deserialize the class from the binary stream.
        /// </summary>
        /// <param name="?"></param>
        /// <returns></returns>
        /// <remarks>Serializers generated without a read side throw.</remarks>
        public virtual void DeserializeInner(EndianBinaryReader binR, object targetObj)
        {
            throw new NotSupportedException(this.TypeName + " has no read side");
        }

        /// <summary>
        /// CreateInstance supplies the object and DeserializeInner fills it; no type name is read
        /// here, matching the SerializeInner format.
        /// </summary>
        public object Deserialize(EndianBinaryReader binR)
        {
            object targetObj = CreateInstance();
            DeserializeInner(binR, targetObj);
            return targetObj;
        }
        #endregion

        /// <summary>
        /// Only serializes the object and not the "---typename----" string. if the object is null it will escpape the serialization altogether.
        /// </summary>
        /// <typeparam name="T">The generic type will figure out the right boost serializer.</typeparam>
        /// <param name="writer">The output stream.</param>
        /// <param name="obj">An object. May be null.</param>
        protected void SerializeObjectField<T>(EndianBinaryWriter writer, T innerObj)
        {
            // The flag is always written, so readers always consume one boolean, and a null field
            // costs only that byte.
            writer.Write(innerObj != null);
            if (innerObj != null)
            {
                IBoostSerializer objectSerializer = SerialBoost.Instance.getBoostSerializer(innerObj.GetType());
                if (objectSerializer != null)
                {
                    // The reader resolves this name through AssemblyIndexer, so TypeName must be a
                    // name that lookup accepts, as in the assembly-qualified example above.
                    writer.Write(objectSerializer.TypeName);//Put the exact type name in the serialized format so we know which serializer to use.
                    objectSerializer.SerializeInner(innerObj, writer);
                }
                else
                {
                    // An empty type name tells the reader that no payload follows.
                    writer.Write("");
                    Console.Error.WriteLine("The class " + innerObj.GetType().FullName + " has no boost serializer. It won't be serialized. ");
                }
            }
        }

        /// <summary>
        /// Deserializes and object of type T.
        /// </summary>
        /// <typeparam name="T">Generic type will figure out the right serializer.</typeparam>
        /// <param name="reader">The binary input reader.</param>
        /// <returns>The object or null if there is no boost serializer for this object.</returns>
        protected T DeserializeObjectField<T>(EndianBinaryReader reader)
        {
            T result = default(T);
            bool hasValue = reader.ReadBoolean();
            if (hasValue)
            {
                String typeName = reader.ReadString();
                // An empty name yields default(T) without reading any payload.
                if (typeName != "")
                {
                    Type innerObjectType = Tomahawk.Serialization.Reflection.AssemblyIndexer.Instance.GetTypeFromAssemblies(typeName);
                    IBoostSerializer objectSerializer = SerialBoost.Instance.getBoostSerializer(innerObjectType);
                    // Without a serializer the payload bytes stay unread, so later fields in the
                    // same stream are read from the wrong position.
                    if (objectSerializer != null)
                    {
                        // Filled before the cast, so a value-type T gets the filled box. The cast
                        // throws InvalidCastException when the named type does not convert to T.
                        object instance = objectSerializer.CreateInstance();
                        objectSerializer.DeserializeInner(reader, instance);
                        result = (T)instance;
                    }
                    else
                    {
                        Console.Error.WriteLine("The class " + typeName + " has no boost serializer. It won't be serialized. ");
                    }
                }
            }
            return result;
        }

       protected int enumTemp = -1;
    }
}
