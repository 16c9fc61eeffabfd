/*
 * Holds one timing measurement: a tag, the calling member's name, file path and line, and the
 * measured duration.
 */
using System;

namespace Alnetor.Core.Services.Models
{
    public class ProfilingInformation
    {
        public string Tag { get; set; }
        public string MemberName { get; set; }
        public string SourceFilePath { get; set; }
        public int SourceLineNumber { get; set; }
        public TimeSpan Duration { get; set; }
    }
}
