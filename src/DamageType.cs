/// <summary>
/// Names three damage kinds in lowercase: none, physical and magic.
/// </summary>
public enum DamageType {
    none,
    physical,
    magic
}
