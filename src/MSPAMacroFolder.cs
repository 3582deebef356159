/*
 * Declares an empty class that has no members.
 */
using System.Windows.Forms;
using MSPANotify.Properties;

namespace MSPANotify
{
    class MSPAMacroFolder
    {
    }
}
