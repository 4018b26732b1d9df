using System;

namespace foam_cswrapper
{
    // FRAME ONLY: the foam work package replaces this body.
    public static class CsFec
    {
        public static void DisplayError(Exception e) { }
        public static string GetErrorString() { return ""; }
    }
}
