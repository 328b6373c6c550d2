/*
 * Declares a void callback type taking an int job id and an IntPtr handle.
 */
using System;

namespace CDIntf
{
    public delegate void eveEndDocPost(int nJobId, IntPtr hDC);
}
