using System;  
using System.Windows.Forms;

namespace EndNote
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
			// The message loop runs until the OpenFile form closes. A form that closed while it
			// loaded, because the user chose to exit, runs no loop.
			OpenFile openFile = new OpenFile();
			if (!openFile.IsDisposed)
				Application.Run(openFile);
        }
    }
}
