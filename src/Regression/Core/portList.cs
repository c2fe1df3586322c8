using System;
using System.Collections.Generic;

namespace Regression.Core
{
    /// <summary>
    /// The ports of the Verilog file in file order, each module's header entry (empty name) before
    /// its ports.
    /// </summary>
    class portList
    {
        private List<portItem> items = new List<portItem>();

        public List<portItem> Items
        {
            get { return items; }
        }

        public void Add(portItem item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Keeps only the header and ports of the given module, so that Items[0] is the module
        /// under test; redo reads the whole file again.
        /// </summary>
        public void Choose_module(string module_name)
        {
            items.RemoveAll(item => item.Module_Name != module_name);
        }
    }
}
