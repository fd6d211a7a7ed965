// Stand-in for Android.Runtime: how a Java object handle is passed to a managed constructor, and the
// marker the Android bindings put on parameters that are generated enums. No Java runtime here, so both
// only complete signatures.
namespace Android.Runtime;

public enum JniHandleOwnership
{
    DoNotTransfer = 0,
    TransferLocalRef = 1,
    TransferGlobalRef = 2,
}

[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
public sealed class GeneratedEnumAttribute : Attribute
{
}
