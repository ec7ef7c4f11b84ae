using System;

namespace PartsDesignControl
{
    /// <summary>A request for input from the user: the prompt, and the answer the handler gives back.</summary>
    public class UserInputArgs : EventArgs
    {
        public UserInputArgs(string prompt)
        {
            Prompt = prompt;
        }

        public string Prompt { get; }

        /// <summary>
        /// Null until a handler answers. It is the only settable member.
        /// </summary>
        public string Input { get; set; }
    }
}
