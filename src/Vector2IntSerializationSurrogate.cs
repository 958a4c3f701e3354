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
        Vector2Int v3 = (Vector2Int)obj;
        info.AddValue("x", v3.x);
        info.AddValue("y", v3.y);
    }

    // Method called to deserialize a Vector2Int object
    public System.Object SetObjectData(System.Object obj,
                                        SerializationInfo info, StreamingContext context,
                                        ISurrogateSelector selector)
    {

        // Vector2Int is a struct, so v3 is an unboxed copy. The filled copy is only carried out
        // through the return value.
        Vector2Int v3 = (Vector2Int)obj;
        v3.x = (int)info.GetValue("x", typeof(int));
        v3.y = (int)info.GetValue("y", typeof(int));
        obj = v3;
        return obj;
    }
}
