using System;
using System.IO;
using System.Windows.Forms;
using PelreZo;

namespace NetHexExample
{
    /// <summary>
    /// Shows the bytes of the file named as the first argument in a NetHex control.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form();
            form.Text = args[0];
            // Wide enough for the address, hex and text panes side by side.
            form.Width = 640;
            NetHex netHex = new NetHex();
            netHex.Dock = DockStyle.Fill;
            netHex.HexModel.SetData(File.ReadAllBytes(args[0]));
            form.Controls.Add(netHex);
            Application.Run(form);
        }
    }
}
