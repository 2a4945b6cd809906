/*
 * Holds one machine entry from fetched JSON: its name, connection host and user list.
 */
using System.Collections.Generic;

namespace ZeroClientApp
{
    public class Machine
    {
        public string machineName { get; set; }
        public string dns { get; set; }
        public List<string> assignedUsers { get; set; }
    }
}
