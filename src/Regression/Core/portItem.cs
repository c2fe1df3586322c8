/*
 * Holds one port record as a mutable bag of values: the owning module, a key, a name, a bit range,
 * and a selected flag and a clock flag, each readable and writable through a property.
 */
using System;

namespace Regression.Core
{
    class portItem
    {
        private string module_name;
        private string io_key;
        private string name;
        /// <summary>
        /// The port's upper and lower bit indices are stored exactly as given; nothing here checks
        /// their order or sign.
        /// </summary>
        private int msb;
        private int lsb;
        private bool selected;
        private bool is_clock;

        /// <summary>
        /// Copies every argument into its field without validation, so null strings and any msb/lsb
        /// pair are accepted.
        /// </summary>
        public portItem(string module_name, string io_key, string name, int msb, int lsb, bool selected, bool is_clock)
        {
            this.module_name = module_name;
            this.io_key = io_key;
            this.name = name;
            this.msb = msb;
            this.lsb = lsb;
            this.selected = selected;
            this.is_clock = is_clock;
        }

        public String Module_Name
        {
            get { return module_name; }
            set { module_name = value; }
        }

        
        public String Io_Key
        {
            get { return io_key; }
            set { io_key = value; }
        }


        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Msb
        {
            get { return msb; }
            set { msb = value; }
        }

        public int Lsb
        {
            get { return lsb; }
            set { lsb = value; }
        }

        /// <summary>
        /// Like every setter here, this changes only the field and notifies no other object.
        /// </summary>
        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        public bool Is_clock
        {
            get { return is_clock; }
            set { is_clock = value; }
        }
    }
}
