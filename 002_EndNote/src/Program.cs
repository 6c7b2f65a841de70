using System;  
using System.Windows.Forms;

namespace EndNote
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
			// The message loop runs until the OpenFile form closes.
			Application.Run(new OpenFile());
        }
    }
}
