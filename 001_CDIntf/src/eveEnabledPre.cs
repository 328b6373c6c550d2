/*
 * Declares a parameterless void callback type; any matching method can be assigned.
 */
namespace CDIntf
{
    public delegate void eveEnabledPre();
}
