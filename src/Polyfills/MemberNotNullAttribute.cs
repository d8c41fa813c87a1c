// Polyfill: net48 lacks a public MemberNotNullAttribute; the compiler only needs the type to exist.
namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// States that the listed members are not null when the method returns.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = false, AllowMultiple = true)]
    internal sealed class MemberNotNullAttribute : Attribute
    {
        public MemberNotNullAttribute(string member)
        {
            Members = new[] { member };
        }

        public MemberNotNullAttribute(params string[] members)
        {
            Members = members;
        }

        public string[] Members { get; }
    }
}
