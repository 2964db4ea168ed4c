/*
 * Event data holding one read-only flag, set at construction, saying whether the selection should
 * be cleared.
 */
using System;

namespace PelreZo {

    public class DataChangedArgs : System.EventArgs {
        private bool clearSelection_;
        public bool ClearSelection {
            get { return clearSelection_; }
        }

        public DataChangedArgs(bool clearSelection) {
            clearSelection_ = clearSelection;
        }
    }
}
