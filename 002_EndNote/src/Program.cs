using System;  
using System.Windows.Forms;

namespace EndNote
{
    static class Program
    {
        [MTAThread]
        static void Main()
        {
			// The message loop runs until the OpenFile form closes.
			Application.Run(new OpenFile());
        }
    }
}
