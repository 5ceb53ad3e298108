/*
 * Internal contract for a type that exposes an integer code through getCode.
 */
namespace com.draderio.lib.types
{
    internal interface IEnumType
    {
        int getCode();
    }
}
