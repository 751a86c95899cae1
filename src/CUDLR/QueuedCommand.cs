using UnityEngine;
using Foundation;

namespace CUDLR {
    /// <summary>
    /// A queued command, stored until its time to run it.
    /// </summary>
    struct QueuedCommand {
        /// <summary>
        /// The command attribute on the method.
        /// </summary>
        public CommandAttribute command;

        /// <summary>
        /// The arguments passed to the console.
        /// </summary>
        public string[] args;
    }
}
