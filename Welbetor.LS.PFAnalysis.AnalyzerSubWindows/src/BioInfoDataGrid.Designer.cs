namespace Welbetor.LS.PFAnalysis.AnalyzerSubWindows
{
    partial class BioInfoDataGrid
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.inputStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inputNoneStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inputPositiveStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inputNegavieStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.densityUnitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.densityUnitToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgv
            // 
            this.dgv.AllowDrop = true;
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeColumns = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgv.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgv.ColumnHeadersHeight = 30;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgv.ContextMenuStrip = this.contextMenuStrip1;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv.DefaultCellStyle = dataGridViewCellStyle2;
            this.dgv.Location = new System.Drawing.Point(0, 0);
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            this.dgv.RowHeadersWidth = 40;
            this.dgv.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgv.RowTemplate.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgv.RowTemplate.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgv.RowTemplate.Height = 36;
            this.dgv.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgv.Size = new System.Drawing.Size(500, 180);
            this.dgv.TabIndex = 0;
            this.dgv.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_CellMouseLeave);
            this.dgv.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.dgv_CellToolTipTextNeeded);
            this.dgv.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgv_CellValidating);
            this.dgv.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dgv_RowPostPaint);
            this.dgv.Click += new System.EventHandler(this.dgv_Click);
            this.dgv.DragDrop += new System.Windows.Forms.DragEventHandler(this.dgv_DragDrop);
            this.dgv.DragEnter += new System.Windows.Forms.DragEventHandler(this.dgv_DragEnter);
            this.dgv.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgv_KeyDown);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripSeparator1,
            this.inputStripMenuItem,
            this.densityUnitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(128, 120);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Enabled = false;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.Enabled = false;
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(124, 6);
            this.toolStripSeparator1.Visible = false;
            // 
            // inputStripMenuItem
            // 
            this.inputStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.inputNoneStripMenuItem,
            this.inputPositiveStripMenuItem,
            this.inputNegavieStripMenuItem});
            this.inputStripMenuItem.Name = "inputStripMenuItem";
            this.inputStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.inputStripMenuItem.Text = "Input";
            this.inputStripMenuItem.Visible = false;
            // 
            // inputNoneStripMenuItem
            // 
            this.inputNoneStripMenuItem.Name = "inputNoneStripMenuItem";
            this.inputNoneStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.inputNoneStripMenuItem.Text = "Test";
            this.inputNoneStripMenuItem.Click += new System.EventHandler(this.inputNoneStripMenuItem_Click);
            // 
            // inputPositiveStripMenuItem
            // 
            this.inputPositiveStripMenuItem.Name = "inputPositiveStripMenuItem";
            this.inputPositiveStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.inputPositiveStripMenuItem.Text = "Positive";
            this.inputPositiveStripMenuItem.Click += new System.EventHandler(this.inputPositiveStripMenuItem_Click);
            // 
            // inputNegavieStripMenuItem
            // 
            this.inputNegavieStripMenuItem.Name = "inputNegavieStripMenuItem";
            this.inputNegavieStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.inputNegavieStripMenuItem.Text = "Negative";
            this.inputNegavieStripMenuItem.Click += new System.EventHandler(this.inputNegavieStripMenuItem_Click);
            // 
            // densityUnitToolStripMenuItem
            // 
            this.densityUnitToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.densityUnitToolStripComboBox});
            this.densityUnitToolStripMenuItem.Name = "densityUnitToolStripMenuItem";
            this.densityUnitToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            this.densityUnitToolStripMenuItem.Text = "Density Unit";
            this.densityUnitToolStripMenuItem.DropDownOpening += new System.EventHandler(this.densityUnitToolStripMenuItem_DropDownOpening);
            // 
            // densityUnitToolStripComboBox
            // 
            this.densityUnitToolStripComboBox.Items.AddRange(new object[] {
            "mM",
            "uM",
            "nM",
            "mg/L",
            "ug/L"});
            this.densityUnitToolStripComboBox.Name = "densityUnitToolStripComboBox";
            this.densityUnitToolStripComboBox.Size = new System.Drawing.Size(121, 26);
            this.densityUnitToolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.densityUnitToolStripComboBox_SelectedIndexChanged);
            // 
            // BioInfoDataGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgv);
            this.Name = "BioInfoDataGrid";
            this.Size = new System.Drawing.Size(500, 200);
            this.Load += new System.EventHandler(this.BioInfoDataGrid_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.DataGridView dgv;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem inputStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem inputNoneStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem inputPositiveStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem inputNegavieStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem densityUnitToolStripMenuItem;
        private System.Windows.Forms.ToolStripComboBox densityUnitToolStripComboBox;
    }
}
