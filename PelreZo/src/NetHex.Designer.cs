using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelreZo
{
    partial class NetHex
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private VScrollBar verticalScrollBar;
        private System.Windows.Forms.Timer caretTimer;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the container is disposed here; the scroll bar is released through the Controls
            // collection, and the caret timer through the container it was created with.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.verticalScrollBar = new System.Windows.Forms.VScrollBar();
            this.caretTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // verticalScrollBar
            // 
            this.verticalScrollBar.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.verticalScrollBar.Location = new System.Drawing.Point(134, 0);
            this.verticalScrollBar.Name = "verticalScrollBar";
            this.verticalScrollBar.Size = new System.Drawing.Size(16, 150);
            this.verticalScrollBar.TabIndex = 0;
            this.verticalScrollBar.ValueChanged += new System.EventHandler(this.verticalScrollBar_ValueChanged);
            // 
            // caretTimer
            // 
            this.caretTimer.Enabled = true;
            this.caretTimer.Interval = 600;
            this.caretTimer.Tick += new System.EventHandler(this.caretTimer_Tick);
            // 
            // NetHex
            // 
            this.Controls.Add(this.verticalScrollBar);
            this.DoubleBuffered = true;
            this.Name = "NetHex";
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.NetHex_MouseMove);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NetHex_KeyPress);
            this.SizeChanged += new System.EventHandler(this.NetHex_SizeChanged);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.NetHex_MouseDown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NetHex_KeyDown);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
