using UnityEngine;
using System;
using System.Runtime.Serialization;

public class Vector2IntSerializationSurrogate : ISerializationSurrogate
{

    // Method called to serialize a Vector2Int object
    public void GetObjectData(System.Object obj,
                              SerializationInfo info, StreamingContext context)
    {

        // Keys x and y must match in both methods.
        Vector2Int vector = (Vector2Int)obj;
        info.AddValue("x", vector.x);
        info.AddValue("y", vector.y);
    }

    // Method called to deserialize a Vector2Int object
    public System.Object SetObjectData(System.Object obj,
                                        SerializationInfo info, StreamingContext context,
                                        ISurrogateSelector selector)
    {

        // Vector2Int is a struct, so vector is an unboxed copy. The filled copy is only carried out
        // through the return value.
        Vector2Int vector = (Vector2Int)obj;
        vector.x = (int)info.GetValue("x", typeof(int));
        vector.y = (int)info.GetValue("y", typeof(int));
        obj = vector;
        return obj;
    }
}
