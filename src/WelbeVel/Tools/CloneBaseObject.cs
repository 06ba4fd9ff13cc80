/*
 * Abstract serializable base whose Clone makes a deep copy by serializing the object with
 * BinaryFormatter into a memory stream and deserializing it back. Every field of a derived class
 * must be serializable or Clone throws.
 */
namespace WelbeVel.Tools
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    [Serializable]
    public abstract class CloneBaseObject : ICloneable
    {
        protected CloneBaseObject()
        {
            
        }
        
        public object Clone()
        {
            using (var stream = new MemoryStream())
            {
                Serialize(stream);
                return Deserialize(stream);
            }
        }

        private void Serialize(MemoryStream stream)
        {
            var formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone));
            formatter.Serialize(stream, this);
        }

        private object Deserialize(MemoryStream stream)
        {
            // Rewound because Serialize leaves the position at the end, where Deserialize would
            // find no data.
            stream.Seek(0, SeekOrigin.Begin);
            var formatter = new BinaryFormatter(null, new StreamingContext(StreamingContextStates.Clone));
            return formatter.Deserialize(stream);
        }
    }
}
