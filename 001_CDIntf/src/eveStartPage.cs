/*
 * Declares a void callback type whose handlers get an int job id and IntPtr handle.
 */
using System;

namespace CDIntf
{
    public delegate void eveStartPage(int nJobId, IntPtr hDC);
}
