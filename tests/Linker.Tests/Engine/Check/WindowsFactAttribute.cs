using System;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// A test of a job that needs GDI+ (System.Drawing decodes the icons), which runs on Windows only
    /// </summary>
    public sealed class WindowsFactAttribute : FactAttribute
    {
        public WindowsFactAttribute()
        {
            if (!OperatingSystem.IsWindows())
                Skip = "System.Drawing (GDI+) decodes icons on Windows only";
        }
    }
}
