namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// A person of the module's data; segments of people are built on its fields.
    /// </summary>
    public class Person
    {
    }
}
