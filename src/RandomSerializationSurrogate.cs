using System;
using System.Runtime.Serialization;

// Mono's System.Random is not serializable, and the deck holds one.
public class RandomSerializationSurrogate : ISerializationSurrogate
{

    // Method called to serialize a Random object: its state is not kept.
    public void GetObjectData(System.Object obj,
                              SerializationInfo info, StreamingContext context)
    {
    }

    // Method called to deserialize a Random object: a new generator takes its place.
    public System.Object SetObjectData(System.Object obj,
                                        SerializationInfo info, StreamingContext context,
                                        ISurrogateSelector selector)
    {
        return new Random();
    }
}
