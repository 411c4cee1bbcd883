namespace Campus.Learning.VoiceRecognition.Component
{
    partial class ucSplitSound
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ucSplitSound));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.gbSentences = new System.Windows.Forms.GroupBox();
            this.gvSentences = new System.Windows.Forms.DataGridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btEnd = new System.Windows.Forms.Button();
            this.btDelete = new System.Windows.Forms.Button();
            this.btStartRecord = new System.Windows.Forms.Button();
            this.btPlay = new System.Windows.Forms.Button();
            this.btStopPlay = new System.Windows.Forms.Button();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StateName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RecognizedText = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelControl1 = new System.Windows.Forms.Label();
            this.gbSentences.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvSentences)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSentences
            // 
            resources.ApplyResources(this.gbSentences, "gbSentences");
            this.gbSentences.Controls.Add(this.gvSentences);
            this.gbSentences.Controls.Add(this.panel2);
            this.gbSentences.Controls.Add(this.labelControl1);
            this.gbSentences.Name = "gbSentences";
            this.gbSentences.TabStop = false;
            this.gbSentences.Enter += new System.EventHandler(this.gbSentences_Enter);
            // 
            // gvSentences
            // 
            resources.ApplyResources(this.gvSentences, "gvSentences");
            this.gvSentences.AllowUserToAddRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.gvSentences.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.gvSentences.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gvSentences.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gvSentences.ColumnHeadersVisible = false;
            this.gvSentences.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Description,
            this.StateName,
            this.RecognizedText});
            this.gvSentences.Name = "gvSentences";
            this.gvSentences.ReadOnly = true;
            this.gvSentences.RowHeadersVisible = false;
            this.gvSentences.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gvSentences.ShowEditingIcon = false;
            this.gvSentences.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gvSentences_CellContentClick);
            this.gvSentences.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.gvSentences_RowPrePaint);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.btEnd);
            this.panel2.Controls.Add(this.btDelete);
            this.panel2.Controls.Add(this.btStartRecord);
            this.panel2.Controls.Add(this.btPlay);
            this.panel2.Controls.Add(this.btStopPlay);
            this.panel2.Name = "panel2";
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
            // 
            // btEnd
            // 
            resources.ApplyResources(this.btEnd, "btEnd");
            this.btEnd.Image = global::Campus.Learning.VoiceRecognition.Component.Properties.Resources.player_stop;
            this.btEnd.Name = "btEnd";
            this.btEnd.UseVisualStyleBackColor = true;
            this.btEnd.Click += new System.EventHandler(this.btEnd_Click);
            // 
            // btDelete
            // 
            resources.ApplyResources(this.btDelete, "btDelete");
            this.btDelete.Image = global::Campus.Learning.VoiceRecognition.Component.Properties.Resources.comment_delete;
            this.btDelete.Name = "btDelete";
            this.btDelete.UseVisualStyleBackColor = true;
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // btStartRecord
            // 
            resources.ApplyResources(this.btStartRecord, "btStartRecord");
            this.btStartRecord.Image = global::Campus.Learning.VoiceRecognition.Component.Properties.Resources.player_record;
            this.btStartRecord.Name = "btStartRecord";
            this.btStartRecord.UseVisualStyleBackColor = true;
            this.btStartRecord.Click += new System.EventHandler(this.btStart_Click);
            // 
            // btPlay
            // 
            resources.ApplyResources(this.btPlay, "btPlay");
            this.btPlay.Image = global::Campus.Learning.VoiceRecognition.Component.Properties.Resources.control_play_blue;
            this.btPlay.Name = "btPlay";
            this.btPlay.UseVisualStyleBackColor = true;
            this.btPlay.Click += new System.EventHandler(this.btPlay_Click);
            // 
            // btStopPlay
            // 
            resources.ApplyResources(this.btStopPlay, "btStopPlay");
            this.btStopPlay.Image = global::Campus.Learning.VoiceRecognition.Component.Properties.Resources.control_stop_blue;
            this.btStopPlay.Name = "btStopPlay";
            this.btStopPlay.UseVisualStyleBackColor = true;
            this.btStopPlay.Click += new System.EventHandler(this.btStopPlay_Click);
            // 
            // Description
            // 
            resources.ApplyResources(this.Description, "Description");
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            // 
            // StateName
            // 
            resources.ApplyResources(this.StateName, "StateName");
            this.StateName.Name = "StateName";
            this.StateName.ReadOnly = true;
            // 
            // RecognizedText
            // 
            resources.ApplyResources(this.RecognizedText, "RecognizedText");
            this.RecognizedText.Name = "RecognizedText";
            this.RecognizedText.ReadOnly = true;
            // 
            // labelControl1
            // 
            resources.ApplyResources(this.labelControl1, "labelControl1");
            this.labelControl1.ForeColor = System.Drawing.Color.Gray;
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Click += new System.EventHandler(this.labelControl1_Click);
            // 
            // ucSplitSound
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.gbSentences);
            this.Name = "ucSplitSound";
            this.gbSentences.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvSentences)).EndInit();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btStartRecord;
        private System.Windows.Forms.Button btEnd;
        private System.Windows.Forms.GroupBox gbSentences;
        private System.Windows.Forms.DataGridView gvSentences;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btDelete;
        private System.Windows.Forms.Button btStopPlay;
        private System.Windows.Forms.Button btPlay;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        private System.Windows.Forms.DataGridViewTextBoxColumn StateName;
        private System.Windows.Forms.DataGridViewTextBoxColumn RecognizedText;
        private System.Windows.Forms.Label labelControl1;
    }
}
