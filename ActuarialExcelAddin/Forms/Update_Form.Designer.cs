namespace ActuarialExcelAddin.Forms
{
    partial class Update_Form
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
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.QxLocalV = new System.Windows.Forms.Label();
            this.StatLocalV = new System.Windows.Forms.Label();
            this.StockLocalV = new System.Windows.Forms.Label();
            this.QxRemoteV = new System.Windows.Forms.Label();
            this.StatRemoteV = new System.Windows.Forms.Label();
            this.StockRemoteV = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.CBBelvevelStat = new System.Windows.Forms.CheckBox();
            this.CBBelvevelQx = new System.Windows.Forms.CheckBox();
            this.CBStocks = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lBelvevelQx = new System.Windows.Forms.Label();
            this.lBelvevelStat = new System.Windows.Forms.Label();
            this.lBelvevelStocks = new System.Windows.Forms.Label();
            this.BUpdate = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(95, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(77, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = " Local  Version";
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(181, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(82, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Remote Version";
            // 
            // QxLocalV
            // 
            this.QxLocalV.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.QxLocalV.AutoSize = true;
            this.QxLocalV.Location = new System.Drawing.Point(128, 44);
            this.QxLocalV.Name = "QxLocalV";
            this.QxLocalV.Size = new System.Drawing.Size(10, 13);
            this.QxLocalV.TabIndex = 8;
            this.QxLocalV.Text = "-";
            // 
            // StatLocalV
            // 
            this.StatLocalV.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.StatLocalV.AutoSize = true;
            this.StatLocalV.Location = new System.Drawing.Point(128, 86);
            this.StatLocalV.Name = "StatLocalV";
            this.StatLocalV.Size = new System.Drawing.Size(10, 13);
            this.StatLocalV.TabIndex = 9;
            this.StatLocalV.Text = "-";
            // 
            // StockLocalV
            // 
            this.StockLocalV.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.StockLocalV.AutoSize = true;
            this.StockLocalV.Location = new System.Drawing.Point(128, 126);
            this.StockLocalV.Name = "StockLocalV";
            this.StockLocalV.Size = new System.Drawing.Size(10, 13);
            this.StockLocalV.TabIndex = 10;
            this.StockLocalV.Text = "-";
            // 
            // QxRemoteV
            // 
            this.QxRemoteV.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.QxRemoteV.AutoSize = true;
            this.QxRemoteV.Location = new System.Drawing.Point(217, 44);
            this.QxRemoteV.Name = "QxRemoteV";
            this.QxRemoteV.Size = new System.Drawing.Size(10, 13);
            this.QxRemoteV.TabIndex = 11;
            this.QxRemoteV.Text = "-";
            // 
            // StatRemoteV
            // 
            this.StatRemoteV.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.StatRemoteV.AutoSize = true;
            this.StatRemoteV.Location = new System.Drawing.Point(217, 86);
            this.StatRemoteV.Name = "StatRemoteV";
            this.StatRemoteV.Size = new System.Drawing.Size(10, 13);
            this.StatRemoteV.TabIndex = 12;
            this.StatRemoteV.Text = "-";
            // 
            // StockRemoteV
            // 
            this.StockRemoteV.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.StockRemoteV.AutoSize = true;
            this.StockRemoteV.Location = new System.Drawing.Point(217, 126);
            this.StockRemoteV.Name = "StockRemoteV";
            this.StockRemoteV.Size = new System.Drawing.Size(10, 13);
            this.StockRemoteV.TabIndex = 13;
            this.StockRemoteV.Text = "-";
            // 
            // button1
            // 
            this.button1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.button1.Location = new System.Drawing.Point(260, 173);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(108, 22);
            this.button1.TabIndex = 14;
            this.button1.Text = "Close";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel1.Controls.Add(this.label4, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.StockLocalV, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.StockRemoteV, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.StatLocalV, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.StatRemoteV, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.QxRemoteV, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.label5, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.QxLocalV, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.CBBelvevelStat, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.CBBelvevelQx, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.CBStocks, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.lBelvevelQx, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.lBelvevelStat, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.lBelvevelStocks, 3, 3);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 15);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 19.5039F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 28.5057F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 27.5055F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 24.48489F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(356, 152);
            this.tableLayoutPanel1.TabIndex = 15;
            // 
            // CBBelvevelStat
            // 
            this.CBBelvevelStat.AutoSize = true;
            this.CBBelvevelStat.Location = new System.Drawing.Point(2, 85);
            this.CBBelvevelStat.Margin = new System.Windows.Forms.Padding(2, 13, 3, 3);
            this.CBBelvevelStat.Name = "CBBelvevelStat";
            this.CBBelvevelStat.Size = new System.Drawing.Size(72, 17);
            this.CBBelvevelStat.TabIndex = 15;
            this.CBBelvevelStat.Text = "BelvevelStat";
            this.CBBelvevelStat.UseVisualStyleBackColor = true;
            this.CBBelvevelStat.CheckedChanged += new System.EventHandler(this.CBBelvevelStat_CheckedChanged);
            // 
            // CBBelvevelQx
            // 
            this.CBBelvevelQx.AutoSize = true;
            this.CBBelvevelQx.Location = new System.Drawing.Point(2, 42);
            this.CBBelvevelQx.Margin = new System.Windows.Forms.Padding(2, 13, 3, 3);
            this.CBBelvevelQx.Name = "CBBelvevelQx";
            this.CBBelvevelQx.Size = new System.Drawing.Size(66, 17);
            this.CBBelvevelQx.TabIndex = 14;
            this.CBBelvevelQx.Text = "BelvevelQx";
            this.CBBelvevelQx.UseVisualStyleBackColor = true;
            this.CBBelvevelQx.CheckedChanged += new System.EventHandler(this.CBBelvevelQx_CheckedChanged);
            // 
            // CBStocks
            // 
            this.CBStocks.AutoSize = true;
            this.CBStocks.Location = new System.Drawing.Point(2, 126);
            this.CBStocks.Margin = new System.Windows.Forms.Padding(2, 13, 3, 3);
            this.CBStocks.Name = "CBStocks";
            this.CBStocks.Size = new System.Drawing.Size(84, 17);
            this.CBStocks.TabIndex = 16;
            this.CBStocks.Text = "BelvevelStocks";
            this.CBStocks.UseVisualStyleBackColor = true;
            this.CBStocks.CheckedChanged += new System.EventHandler(this.CBStocks_CheckedChanged);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(30, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(28, 13);
            this.label1.TabIndex = 17;
            this.label1.Text = "Files";
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(295, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 18;
            this.label2.Text = "State";
            // 
            // lBelvevelQx
            // 
            this.lBelvevelQx.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lBelvevelQx.AutoSize = true;
            this.lBelvevelQx.Location = new System.Drawing.Point(306, 44);
            this.lBelvevelQx.Name = "lBelvevelQx";
            this.lBelvevelQx.Size = new System.Drawing.Size(10, 13);
            this.lBelvevelQx.TabIndex = 19;
            this.lBelvevelQx.Text = "-";
            // 
            // lBelvevelStat
            // 
            this.lBelvevelStat.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lBelvevelStat.AutoSize = true;
            this.lBelvevelStat.Location = new System.Drawing.Point(306, 86);
            this.lBelvevelStat.Name = "lBelvevelStat";
            this.lBelvevelStat.Size = new System.Drawing.Size(10, 13);
            this.lBelvevelStat.TabIndex = 20;
            this.lBelvevelStat.Text = "-";
            // 
            // lBelvevelStocks
            // 
            this.lBelvevelStocks.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lBelvevelStocks.AutoSize = true;
            this.lBelvevelStocks.Location = new System.Drawing.Point(306, 126);
            this.lBelvevelStocks.Name = "lBelvevelStocks";
            this.lBelvevelStocks.Size = new System.Drawing.Size(10, 13);
            this.lBelvevelStocks.TabIndex = 21;
            this.lBelvevelStocks.Text = "-";
            // 
            // BUpdate
            // 
            this.BUpdate.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.BUpdate.Location = new System.Drawing.Point(143, 173);
            this.BUpdate.Name = "BUpdate";
            this.BUpdate.Size = new System.Drawing.Size(108, 22);
            this.BUpdate.TabIndex = 16;
            this.BUpdate.Text = "Update";
            this.BUpdate.UseVisualStyleBackColor = true;
            this.BUpdate.Click += new System.EventHandler(this.BUpdate_Click);
            // 
            // Update_Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(378, 202);
            this.Controls.Add(this.BUpdate);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.button1);
            this.Name = "Update_Form";
            this.Text = "Updating Data";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label QxLocalV;
        private System.Windows.Forms.Label StatLocalV;
        private System.Windows.Forms.Label StockLocalV;
        private System.Windows.Forms.Label QxRemoteV;
        private System.Windows.Forms.Label StatRemoteV;
        private System.Windows.Forms.Label StockRemoteV;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox CBBelvevelStat;
        private System.Windows.Forms.CheckBox CBBelvevelQx;
        private System.Windows.Forms.CheckBox CBStocks;
        private System.Windows.Forms.Button BUpdate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lBelvevelQx;
        private System.Windows.Forms.Label lBelvevelStat;
        private System.Windows.Forms.Label lBelvevelStocks;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
