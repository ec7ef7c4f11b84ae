/*
 * Event data that carries one NestingProgress snapshot to ProgressChanged handlers.
 */
using System;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    public class NestingProgressEventArgs : EventArgs
    {
        public NestingProgress Progress { get; set; }
    }
}
