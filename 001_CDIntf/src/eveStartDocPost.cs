/*
 * Declares a void callback type receiving an int job id plus an IntPtr handle.
 */
using System;

namespace CDIntf
{
    public delegate void eveStartDocPost(int nJobId, IntPtr hDC);
}
