/*
 * Declares a void callback type receiving an int job id and an IntPtr handle.
 */
using System;

namespace CDIntf
{
    public delegate void eveEndPage(int nJobId, IntPtr hDC);
}
