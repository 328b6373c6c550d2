/*
 * Declares a void callback type with the same int and IntPtr parameters as its sibling callbacks.
 */
using System;

namespace CDIntf
{
    public delegate void eveEndDocPre(int nJobId, IntPtr hDC);
}
