/*
 * Declares a void callback type that takes no arguments and returns nothing.
 */
namespace CDIntf
{
    public delegate void eveStartDocPre();
}
