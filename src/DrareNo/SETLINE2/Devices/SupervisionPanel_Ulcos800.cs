/*
 * Shows live supervision of one ULCOS 800 device: an analog input as both measured and formatted
 * value, up to two alarm relays, and up to two analog outputs. The constructor builds the designer
 * layout and then one chart prototype per channel, chosen from the device's alarm and output
 * counts. RegisterEvents subscribes to device events and calls each handler once to fill the unit
 * and alarm labels, and Dispose removes the same subscriptions. Start, Clear, Break, UpdateCharts,
 * GenerateReport and DisposeCharts pass each call on to every prototype. Device events may arrive
 * on other threads, so label writes are marshalled to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using DrareNo.SETLINE2.Chart;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// Interface de supervision pour le régulateur.
	/// </summary>
	public class SupervisionPanel_Ulcos800 : ZENRETIX_SupervisionPanel
	{
		#region Attributs

		private System.Windows.Forms.TextBox mesurePhysiqueTextBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel input1Panel;
		private System.Windows.Forms.TextBox valeurAffichageTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox maxAffichageTextBox;
		private System.Windows.Forms.TextBox minAffichageTextBox;
		private System.Windows.Forms.Button resetMinMaxButton;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label displayUnitLabel;
		private System.Windows.Forms.Label measureUnitLabel;
		private System.Windows.Forms.Panel alarmesPanel;
		private System.Windows.Forms.LinkLabel alarme2LinkLabel;
		private System.Windows.Forms.LinkLabel alarme1LinkLabel;
		private System.Windows.Forms.Panel output1Panel;
		private System.Windows.Forms.TextBox output1TextBox;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label output1UnitLabel;
		private System.Windows.Forms.Panel output2Panel;
		private System.Windows.Forms.Label output2UnitLabel;
		private System.Windows.Forms.TextBox output2TextBox;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.FlowLayoutPanel mainFlowLayoutPanel;
		private Separator input1Separator;
		private Separator output1Separator;
		private Separator output2Separator;

		/// <summary>
		/// Device shown by this panel; every handler reads state from it.
		/// </summary>
		readonly ZENRETIX_ULCOS_800 ulcos;

		/// <summary>
		/// Charts the raw measured value of the analog input.
		/// </summary>
		SupervInputPrototype input1Measure;
		/// <summary>
		/// Charts the formatted value of the analog input, with its minimum and maximum.
		/// </summary>
		SupervInputPrototype input1Display;

		/// <summary>
		/// Holds one entry per alarm relay, in relay order; it is empty when the device has neither
		/// one nor two alarms.
		/// </summary>
		SupervAlarmPrototype[] alarms;
		/// <summary>
		/// Holds one entry per analog output; outputs[0] maps to AnalogOutputs[1] and outputs[1] to
		/// AnalogOutputs[2].
		/// </summary>
		SupervOutputPrototype[] outputs;

		/// <summary>
		/// Shared by all instances and the nested prototypes; the culture is taken from the thread
		/// that first initializes the class.
		/// </summary>
		protected static readonly Trad m_traduction = new Trad(System.Threading.Thread.CurrentThread.CurrentUICulture);

		/// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes under the same outputs.Length conditions that RegisterEvents used, so
            // each handler added is removed exactly once.
            if (disposing && ulcos != null)
            {
                ulcos.AnalogInput.CaliberChanged -= AnalogInput_CaliberChanged;
                ulcos.AlarmsChanged -= ulcos_AlarmsChanged;
                if (outputs.Length >= 1)
                    ulcos.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated -= Output1CaliberProperty_PropertyUpdated;
                if (outputs.Length >= 2)
                    ulcos.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated -= Output2CaliberProperty_PropertyUpdated;
            }
            if (disposing && (components != null))
            {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupervisionPanel_Ulcos800));
			this.mainFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.alarmesPanel = new System.Windows.Forms.Panel();
			this.alarme2LinkLabel = new System.Windows.Forms.LinkLabel();
			this.alarme1LinkLabel = new System.Windows.Forms.LinkLabel();
			this.input1Separator = new DrareNo.Separator();
			this.input1Panel = new System.Windows.Forms.Panel();
			this.measureUnitLabel = new System.Windows.Forms.Label();
			this.displayUnitLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.mesurePhysiqueTextBox = new System.Windows.Forms.TextBox();
			this.resetMinMaxButton = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.maxAffichageTextBox = new System.Windows.Forms.TextBox();
			this.minAffichageTextBox = new System.Windows.Forms.TextBox();
			this.valeurAffichageTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.output1Separator = new DrareNo.Separator();
			this.output1Panel = new System.Windows.Forms.Panel();
			this.output1UnitLabel = new System.Windows.Forms.Label();
			this.output1TextBox = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.output2Separator = new DrareNo.Separator();
			this.output2Panel = new System.Windows.Forms.Panel();
			this.output2UnitLabel = new System.Windows.Forms.Label();
			this.output2TextBox = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.mainFlowLayoutPanel.SuspendLayout();
			this.alarmesPanel.SuspendLayout();
			this.input1Panel.SuspendLayout();
			this.output1Panel.SuspendLayout();
			this.output2Panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainFlowLayoutPanel
			// 
			this.mainFlowLayoutPanel.Controls.Add(this.alarmesPanel);
			this.mainFlowLayoutPanel.Controls.Add(this.input1Separator);
			this.mainFlowLayoutPanel.Controls.Add(this.input1Panel);
			this.mainFlowLayoutPanel.Controls.Add(this.output1Separator);
			this.mainFlowLayoutPanel.Controls.Add(this.output1Panel);
			this.mainFlowLayoutPanel.Controls.Add(this.output2Separator);
			this.mainFlowLayoutPanel.Controls.Add(this.output2Panel);
			resources.ApplyResources(this.mainFlowLayoutPanel, "mainFlowLayoutPanel");
			this.mainFlowLayoutPanel.Name = "mainFlowLayoutPanel";
			// 
			// alarmesPanel
			// 
			this.alarmesPanel.Controls.Add(this.alarme2LinkLabel);
			this.alarmesPanel.Controls.Add(this.alarme1LinkLabel);
			resources.ApplyResources(this.alarmesPanel, "alarmesPanel");
			this.alarmesPanel.Name = "alarmesPanel";
			// 
			// alarme2LinkLabel
			// 
			this.alarme2LinkLabel.BackColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.alarme2LinkLabel, "alarme2LinkLabel");
			this.alarme2LinkLabel.Name = "alarme2LinkLabel";
			this.alarme2LinkLabel.TabStop = true;
			this.alarme2LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme2LinkLabel_LinkClicked);
			// 
			// alarme1LinkLabel
			// 
			this.alarme1LinkLabel.BackColor = System.Drawing.Color.Red;
			resources.ApplyResources(this.alarme1LinkLabel, "alarme1LinkLabel");
			this.alarme1LinkLabel.Name = "alarme1LinkLabel";
			this.alarme1LinkLabel.TabStop = true;
			this.alarme1LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme1LinkLabel_LinkClicked);
			// 
			// input1Separator
			// 
			resources.ApplyResources(this.input1Separator, "input1Separator");
			this.input1Separator.Checked = true;
			this.input1Separator.CheckState = System.Windows.Forms.CheckState.Checked;
			this.input1Separator.FlatAppearance.BorderSize = 0;
			this.input1Separator.Name = "input1Separator";
			this.input1Separator.UseVisualStyleBackColor = true;
			this.input1Separator.VisibleChanged += new System.EventHandler(this.input1Separator_Changed);
			this.input1Separator.CheckedChanged += new System.EventHandler(this.input1Separator_Changed);
			// 
			// input1Panel
			// 
			this.input1Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.input1Panel.Controls.Add(this.measureUnitLabel);
			this.input1Panel.Controls.Add(this.displayUnitLabel);
			this.input1Panel.Controls.Add(this.label1);
			this.input1Panel.Controls.Add(this.mesurePhysiqueTextBox);
			this.input1Panel.Controls.Add(this.resetMinMaxButton);
			this.input1Panel.Controls.Add(this.label4);
			this.input1Panel.Controls.Add(this.label3);
			this.input1Panel.Controls.Add(this.maxAffichageTextBox);
			this.input1Panel.Controls.Add(this.minAffichageTextBox);
			this.input1Panel.Controls.Add(this.valeurAffichageTextBox);
			this.input1Panel.Controls.Add(this.label2);
			resources.ApplyResources(this.input1Panel, "input1Panel");
			this.input1Panel.Name = "input1Panel";
			// 
			// measureUnitLabel
			// 
			resources.ApplyResources(this.measureUnitLabel, "measureUnitLabel");
			this.measureUnitLabel.Name = "measureUnitLabel";
			// 
			// displayUnitLabel
			// 
			resources.ApplyResources(this.displayUnitLabel, "displayUnitLabel");
			this.displayUnitLabel.Name = "displayUnitLabel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// mesurePhysiqueTextBox
			// 
			resources.ApplyResources(this.mesurePhysiqueTextBox, "mesurePhysiqueTextBox");
			this.mesurePhysiqueTextBox.Name = "mesurePhysiqueTextBox";
			this.mesurePhysiqueTextBox.ReadOnly = true;
			// 
			// resetMinMaxButton
			// 
			resources.ApplyResources(this.resetMinMaxButton, "resetMinMaxButton");
			this.resetMinMaxButton.Name = "resetMinMaxButton";
			this.resetMinMaxButton.UseVisualStyleBackColor = true;
			this.resetMinMaxButton.Click += new System.EventHandler(this.resetMinMaxButton_Click);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// maxAffichageTextBox
			// 
			resources.ApplyResources(this.maxAffichageTextBox, "maxAffichageTextBox");
			this.maxAffichageTextBox.Name = "maxAffichageTextBox";
			this.maxAffichageTextBox.ReadOnly = true;
			// 
			// minAffichageTextBox
			// 
			resources.ApplyResources(this.minAffichageTextBox, "minAffichageTextBox");
			this.minAffichageTextBox.Name = "minAffichageTextBox";
			this.minAffichageTextBox.ReadOnly = true;
			// 
			// valeurAffichageTextBox
			// 
			resources.ApplyResources(this.valeurAffichageTextBox, "valeurAffichageTextBox");
			this.valeurAffichageTextBox.Name = "valeurAffichageTextBox";
			this.valeurAffichageTextBox.ReadOnly = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// output1Separator
			// 
			resources.ApplyResources(this.output1Separator, "output1Separator");
			this.output1Separator.Checked = true;
			this.output1Separator.CheckState = System.Windows.Forms.CheckState.Checked;
			this.output1Separator.FlatAppearance.BorderSize = 0;
			this.output1Separator.Name = "output1Separator";
			this.output1Separator.UseVisualStyleBackColor = true;
			this.output1Separator.VisibleChanged += new System.EventHandler(this.output1Separator_Changed);
			this.output1Separator.CheckedChanged += new System.EventHandler(this.output1Separator_Changed);
			// 
			// output1Panel
			// 
			this.output1Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.output1Panel.Controls.Add(this.output1UnitLabel);
			this.output1Panel.Controls.Add(this.output1TextBox);
			this.output1Panel.Controls.Add(this.label5);
			resources.ApplyResources(this.output1Panel, "output1Panel");
			this.output1Panel.Name = "output1Panel";
			// 
			// output1UnitLabel
			// 
			resources.ApplyResources(this.output1UnitLabel, "output1UnitLabel");
			this.output1UnitLabel.Name = "output1UnitLabel";
			// 
			// output1TextBox
			// 
			resources.ApplyResources(this.output1TextBox, "output1TextBox");
			this.output1TextBox.Name = "output1TextBox";
			this.output1TextBox.ReadOnly = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// output2Separator
			// 
			resources.ApplyResources(this.output2Separator, "output2Separator");
			this.output2Separator.Checked = true;
			this.output2Separator.CheckState = System.Windows.Forms.CheckState.Checked;
			this.output2Separator.FlatAppearance.BorderSize = 0;
			this.output2Separator.Name = "output2Separator";
			this.output2Separator.UseVisualStyleBackColor = true;
			this.output2Separator.VisibleChanged += new System.EventHandler(this.output2Separator_Changed);
			this.output2Separator.CheckedChanged += new System.EventHandler(this.output2Separator_Changed);
			// 
			// output2Panel
			// 
			this.output2Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.output2Panel.Controls.Add(this.output2UnitLabel);
			this.output2Panel.Controls.Add(this.output2TextBox);
			this.output2Panel.Controls.Add(this.label7);
			resources.ApplyResources(this.output2Panel, "output2Panel");
			this.output2Panel.Name = "output2Panel";
			// 
			// output2UnitLabel
			// 
			resources.ApplyResources(this.output2UnitLabel, "output2UnitLabel");
			this.output2UnitLabel.Name = "output2UnitLabel";
			// 
			// output2TextBox
			// 
			resources.ApplyResources(this.output2TextBox, "output2TextBox");
			this.output2TextBox.Name = "output2TextBox";
			this.output2TextBox.ReadOnly = true;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// SupervisionPanel_Ulcos800
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mainFlowLayoutPanel);
			this.Name = "SupervisionPanel_Ulcos800";
			this.mainFlowLayoutPanel.ResumeLayout(false);
			this.alarmesPanel.ResumeLayout(false);
			this.input1Panel.ResumeLayout(false);
			this.input1Panel.PerformLayout();
			this.output1Panel.ResumeLayout(false);
			this.output1Panel.PerformLayout();
			this.output2Panel.ResumeLayout(false);
			this.output2Panel.PerformLayout();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Designer container for non-visual components, disposed in Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		/// <summary>
		/// InitializeComponent must run first because InitializeCharts sets the visibility of the
		/// designer panels.
		/// </summary>
		public SupervisionPanel_Ulcos800(ZENRETIX_ULCOS_800 u)
			: base(u)
		{
			ulcos = u;

			InitializeComponent();
			// Creates the alarms and outputs arrays, which RegisterEvents and every chart method
			// read.
			InitializeCharts();
		}

		protected override void RegisterEvents()
		{
			base.RegisterEvents();

			ulcos.AnalogInput.CaliberChanged += new ZENRETIX_Input.CaliberEventDelegate(AnalogInput_CaliberChanged);
			ulcos.AlarmsChanged += new EventHandler(ulcos_AlarmsChanged);

			// Calls the handler once with the current type and caliber so the unit labels are
			// correct before any event arrives.
			AnalogInput_CaliberChanged(this, new ZENRETIX_Input.CaliberEventArgs(ulcos.AnalogInput.Type, ulcos.AnalogInput.Caliber));
			// Synchronizes the alarm labels with the current alarm state.
			ulcos_AlarmsChanged(this, null);

			// Subscribes only for outputs that have a prototype, so a device with one output never
			// touches AnalogOutputs[2].
			if(outputs.Length >= 1)
			{
				ulcos.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated += new EventHandler(Output1CaliberProperty_PropertyUpdated);
				Output1CaliberProperty_PropertyUpdated(this, null);
			}

			if(outputs.Length >= 2)
			{
				ulcos.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated += new EventHandler(Output2CaliberProperty_PropertyUpdated);
				Output2CaliberProperty_PropertyUpdated(this, null);
			}
		}

		/// <summary>
		/// Reads the output unit on the event thread, posts the label write to the UI thread, and
		/// passes the unit to the output 1 chart.
		/// </summary>
		private void Output1CaliberProperty_PropertyUpdated(object sender, EventArgs e)
		{
			string u = ulcos.AnalogOutputs[1].CaliberUnit;
			output1UnitLabel.BeginInvoke(new MethodInvoker(() => { output1UnitLabel.Text = u; }));
			outputs[0].UpdateUnit(u);
		}

		/// <summary>
		/// Same as output 1, but for AnalogOutputs[2] and outputs[1].
		/// </summary>
		private void Output2CaliberProperty_PropertyUpdated(object sender, EventArgs e)
		{
			string u = ulcos.AnalogOutputs[2].CaliberUnit;
			output2UnitLabel.BeginInvoke(new MethodInvoker(() => { output2UnitLabel.Text = u; }));
			outputs[1].UpdateUnit(u);
		}

		/// <summary>
		/// Must run on the UI thread; AnalogInput_CaliberChanged marshals the call when needed.
		/// </summary>
		void UpdateUnitLabels(string measured, string displayed)
		{
			measureUnitLabel.Text = measured;
			displayUnitLabel.Text = displayed;
		}

		/// <summary>
		/// The measured unit normally comes from the device, but resistance and millivolt input
		/// types show a fixed unit instead. The alarms get the display unit because their charts
		/// plot the formatted or simulated input value.
		/// </summary>
		void AnalogInput_CaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args)
		{
			string measuredUnit = ulcos.AnalogInput.MeasuredUnit;
			string displayUnit = ulcos.AnalogInput.DisplayUnitString;

			switch(args.Type)
			{
				case ZENRETIX_Input.Types.STD_RES:
					measuredUnit = "Ω";
					break;
				case ZENRETIX_Input.Types.MILLIVOLT:
					measuredUnit = "mV";
					break;
			}

			// Only the label write is marshalled; the prototypes below are updated on the calling
			// thread.
			if(InvokeRequired)
				BeginInvoke(new MethodInvoker(() => UpdateUnitLabels(measuredUnit, displayUnit) ));
			else
				UpdateUnitLabels(measuredUnit, displayUnit);

			input1Measure.UpdateUnit(measuredUnit);
			input1Display.UpdateUnit(displayUnit);

			foreach(SupervAlarmPrototype a in alarms)
				a.UpdateUnit(displayUnit);
		}
		
		/// <summary>
		/// Builds only the layout. ulcos and the prototype fields stay null, so no chart method is
		/// usable on this instance.
		/// </summary>
		public SupervisionPanel_Ulcos800()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Prototype for the measured value; Clear in the constructor starts it with no points.
		/// </summary>
		public class Input1MeasurePrototype : SupervInputPrototype
		{
			public Input1MeasurePrototype(ScalableInputValue siv)
				: base(siv)
			{
				Clear();
			}

			protected override void CreateView()
			{
				base.CreateView();
				supervChartView.Title = m_traduction.inputs(Trad.input.MEASURED_VALUE);
				supervChartView.XTitle = Trad.GetString("APP_TIME");
			}

			protected override string ReportKey
			{
				// Must match the column id added in GenerateReport.
				get { return "measured_value"; }
			}
		}


		/// <summary>
		/// Prototype for the formatted value, including the min/max sliders and band.
		/// </summary>
		public class Input1DisplayPrototype : SupervInputPrototype
		{
			ZENRETIX_ULCOS_800_AI input1;

			public Input1DisplayPrototype(ZENRETIX_ULCOS_800_AI ai1)
				: base(ai1.FormattedValueProperty, ai1.FormattedValueMinimumProperty, ai1.FormattedValueMaximumProperty)
			{
				input1 = ai1;
				Clear();
			}

			/// <summary>
			/// While simulation is enabled, the chart plots the simulated value instead of the
			/// formatted one.
			/// </summary>
			protected override ScalableValue InputValueProperty
			{
				get
				{
					if(input1.SimulationEnabled)
						return input1.SimulatedValueProperty;
					return input1.FormattedValueProperty;
				}
			}

			protected override void CreateView()
			{
				base.CreateView();
				supervChartView.Title = m_traduction.inputs(Trad.input.FORMATTED_VALUE);
				supervChartView.XTitle = Trad.GetString("APP_TIME");
			}

			protected override void CreateMinMax()
			{
				base.CreateMinMax();

				minimumSlider.LinePen = new Pen(ZENRETIX_ULCOS_Const.PrimaryColor, 1);
				maximumSlider.LinePen = new Pen(ZENRETIX_ULCOS_Const.PrimaryColor, 1);
				minIcon.Icon = ULCOS.UlcosResources.MinIcon;
				maxIcon.Icon = ULCOS.UlcosResources.MaxIcon;
				minMaxBand.Brush = new SolidBrush(ZENRETIX_ULCOS_Const.SecondaryColor);
			}

			/// <summary>
			/// An empty or null unit is replaced by a translated placeholder, so axis and report
			/// labels are never blank.
			/// </summary>
			public override void UpdateUnit(string u)
			{
				if(string.IsNullOrEmpty(u))
				{
					u = Trad.GetString("ZENRETIX_DISPLAY");
				}
				base.UpdateUnit(u);
			}

			protected override string ReportKey
			{
				get { return "formatted_value"; }
			}
		}


		/// <summary>
		/// Alarm prototype that charts the same input value as the formatted-value chart, so its
		/// thresholds share that scale.
		/// </summary>
		public class Alarm1Prototype : SupervAlarmPrototype
		{
			public Alarm1Prototype(ZENRETIX_AlarmRelay ar)
				: base(ar)
			{
				Clear();
			}

			protected override ScalableValue InputValueProperty
			{
				get
				{
					if(AnalogInput.SimulationEnabled)
						return AnalogInput.SimulatedValueProperty;
					return AnalogInput.FormattedValueProperty;
				}
			}

			protected override string ReportKey
			{
				get { return "alarm1"; }
			}

			protected override void CreateView()
			{
				base.CreateView();
				supervChartView.Title = string.Format(Trad.GetString("ZENRETIX_ALARM_ID"), 1);
				supervChartView.XTitle = Trad.GetString("APP_TIME");
			}
		}


		/// <summary>
		/// Identical to Alarm1Prototype except for the title number and report key.
		/// </summary>
		public class Alarm2Prototype : SupervAlarmPrototype
		{
			public Alarm2Prototype(ZENRETIX_AlarmRelay ar)
				: base(ar)
			{
				Clear();
			}

			protected override ScalableValue InputValueProperty
			{
				get
				{
					if(AnalogInput.SimulationEnabled)
						return AnalogInput.SimulatedValueProperty;
					return AnalogInput.FormattedValueProperty;
				}
			}

			protected override string ReportKey
			{
				get { return "alarm2"; }
			}

			protected override void CreateView()
			{
				base.CreateView();
				supervChartView.Title = string.Format(Trad.GetString("ZENRETIX_ALARM_ID"), 2);
				supervChartView.XTitle = Trad.GetString("APP_TIME");
			}
		}

		/// <summary>
		/// Output prototypes differ only in the number in the title and in the report key.
		/// </summary>
		public class Output1Prototype : SupervOutputPrototype
		{
			public Output1Prototype(ZENRETIX_AnalogOutput ao)
				: base(ao)
			{
				Clear();
			}
			protected override void CreateView()
			{
				base.CreateView();
				supervChartView.Title = string.Format(m_traduction.outputs(Trad.output.ANALOG_OUTPUT_ID), 1);
				supervChartView.XTitle = Trad.GetString("APP_TIME");
			}

			protected override string ReportKey
			{
				get { return "output1"; }
			}
		}

		public class Output2Prototype : SupervOutputPrototype
		{
			public Output2Prototype(ZENRETIX_AnalogOutput ao)
				: base(ao)
			{
				Clear();
			}
			protected override void CreateView()
			{
				base.CreateView();
				supervChartView.Title = string.Format(m_traduction.outputs(Trad.output.ANALOG_OUTPUT_ID), 2);
				supervChartView.XTitle = Trad.GetString("APP_TIME");
			}

			protected override string ReportKey
			{
				get { return "output2"; }
			}
		}

		/// <summary>
		/// Obtenir les chartviews du panneau
		/// </summary>
		/// <returns></returns>
		[Obsolete]
		protected override List<ChartView> GetChartViews()
		{
			List<ChartView> l = new List<ChartView>();

			l.Add(input1Measure.ChartView);
			l.Add(input1Display.ChartView);
			foreach(SupervAlarmPrototype a  in alarms)
			{
				l.Add(a.ChartView);
			}
			foreach (SupervOutputPrototype o in outputs)
			{
				l.Add(o.ChartView);
			}

			return l;
		}

		protected override void UpdateCurrentValues()
		{
			input1Measure.UpdateValue(mesurePhysiqueTextBox);
			input1Display.UpdateValue(valeurAffichageTextBox, minAffichageTextBox, maxAffichageTextBox);
			// Output boxes are filled only for the outputs that have a chart (one or two).
			if (outputs.Length >= 1)
			{
				outputs[0].UpdateValue(output1TextBox);
			}
			if (outputs.Length >= 2)
			{
				outputs[1].UpdateValue(output2TextBox);
			}
		}

		/// <summary>
		/// Starts the base panel first, then every prototype with the same sampling period and
		/// window.
		/// </summary>
		public override void Start(decimal period_s, decimal window)
		{
			base.Start(period_s, window);
			input1Measure.Start(period_s, window);
			input1Display.Start(period_s, window);
			foreach(SupervAlarmPrototype a  in alarms)
			{
				a.Start(period_s, window);
			}
			foreach (SupervOutputPrototype o in outputs)
			{
				o.Start(period_s, window);
			}
		}

		public override void Clear()
		{
			base.Clear();
			input1Measure.Clear();
			input1Display.Clear();
			foreach(SupervAlarmPrototype a  in alarms)
			{
				a.Clear();
			}
			foreach (SupervOutputPrototype o in outputs)
			{
				o.Clear();
			}
		}

		/// <summary>
		/// Elapsed time is rounded to whole seconds with Math.Round's default banker's rounding.
		/// For example, 12.6 s gives 13 and 12.5 s gives 12. All charts receive the same value, so
		/// their breaks line up.
		/// </summary>
		protected override void Break(DateTime startTime)
		{
			DateTime now = DateTime.Now;
			TimeSpan diff = now - startTime;
			decimal seconds = (decimal)Math.Round(diff.TotalSeconds);
			input1Measure.BreakChart(seconds);
			input1Display.BreakChart(seconds);
			foreach(SupervAlarmPrototype a  in alarms)
			{
				a.BreakChart(seconds);
			}
			foreach (SupervOutputPrototype o in outputs)
			{
				o.BreakChart(seconds);
			}
		}

		/// <summary>
		/// Uses the same rounding as Break, so one sample gets the same timestamp on every chart.
		/// </summary>
		protected override void UpdateCharts(DateTime startTime)
		{
			DateTime now = DateTime.Now;
			TimeSpan diff = now - startTime;
			decimal seconds = (decimal)Math.Round(diff.TotalSeconds);
			input1Measure.UpdateChart(seconds);
			input1Display.UpdateChart(seconds);
			foreach(SupervAlarmPrototype a  in alarms)
			{
				a.UpdateChart(seconds);
			}
			foreach (SupervOutputPrototype o in outputs)
			{
				o.UpdateChart(seconds);
			}
		}

		/// <summary>
		/// Asks the device to reset the min/max tracked for input 1; the text boxes follow on the
		/// next UpdateCurrentValues.
		/// </summary>
		private void resetMinMaxButton_Click(object sender, EventArgs e)
		{
			ulcos.Mapping.ResetInputMinMax(1);
		}

		/// <summary>
		/// Clearing the memorized state acknowledges a latched alarm; the label updates once
		/// AlarmsChanged fires.
		/// </summary>
		private void alarme1LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ulcos.Alarms[1].MemorizedAlarmState = false;
		}

		private void alarme2LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ulcos.Alarms[2].MemorizedAlarmState = false;
		}

		/// <summary>
		/// Can be raised from a non-UI thread, so the update is posted when needed.
		/// </summary>
		void ulcos_AlarmsChanged(object sender, EventArgs e)
		{
			if(InvokeRequired)
				BeginInvoke(new MethodInvoker(() => { UpdateAlarms(); }));
			else
				UpdateAlarms();
		}

		/// <summary>
		/// A label is shown while the alarm is active or latched. It is clickable only when
		/// latched, because clicking clears only the memorized state. Labels beyond the device's
		/// alarm count stay hidden.
		/// </summary>
		void UpdateAlarms()
		{
			if (ulcos.AlarmsCount >= 1)
			{
				alarme1LinkLabel.Visible = ulcos.Alarms[1].AlarmState || ulcos.Alarms[1].MemorizedAlarmState;
				alarme1LinkLabel.Enabled = ulcos.Alarms[1].MemorizedAlarmState;
			}
			else
			{
				alarme1LinkLabel.Visible = false;
			}
			if (ulcos.AlarmsCount >= 2)
			{
				alarme2LinkLabel.Visible = ulcos.Alarms[2].AlarmState || ulcos.Alarms[2].MemorizedAlarmState;
				alarme2LinkLabel.Enabled = ulcos.Alarms[2].MemorizedAlarmState;
			}
			else
			{
				alarme2LinkLabel.Visible = false;
			}
		}

		/// <summary>
		/// Column ids such as measured_value, alarm1 and output2 match the prototypes' ReportKey
		/// values, which is how UpdateReport finds its column. Rows follow the measured-value
		/// prototype's point count, and every prototype fills row i from its own point i.
		/// </summary>
		public override void GenerateReport(AbstractFileReport report, DateTime startTime)
		{
			ReportTable table = report.CreateTable("charts", "Charts");
			table.AddColumn("abs_time", m_traduction.diverse(Trad.miscellaneous.TIME));
			table.AddColumn("rel_time", m_traduction.diverse(Trad.miscellaneous.RELTIME));
			table.AddColumn("measured_value", m_traduction.inputs(Trad.input.MEASURED_VALUE));
			table.AddColumn("formatted_value", m_traduction.inputs(Trad.input.FORMATTED_VALUE));
			table.AddColumn("formatted_value_min", m_traduction.inputs(Trad.input.INP_FVMIN));
			table.AddColumn("formatted_value_max", m_traduction.inputs(Trad.input.INP_FVMAX));
			for(int i=1; i<=ulcos.AlarmsCount;i++)
			{
				string id = string.Format("alarm{0}", i);
				string name = Trad.GetString("ZENRETIX_ALARM_ID");
				table.AddColumn(id, string.Format(name, i));
			}
			for (int i = 1; i <= ulcos.AnalogOutputsCount; i++)
			{
				string id = string.Format("output{0}", i);
				string name = m_traduction.outputs(Trad.output.ANALOG_OUTPUT_ID);
				table.AddColumn(id, string.Format(name, i));
			}

			for(int i=0;i<input1Measure.PointsCount;i++)
			{
				ReportGroup line = table.CreateRow();
				decimal timestamp = input1Measure.GetTimestamp(i);

				// The relative time uses the invariant culture so decimal separators do not depend
				// on locale.
				line.SetValue("rel_time", timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture));
				// The absolute time is startTime plus the relative seconds; for example, a
				// 10:00:00 start and a 90 s timestamp give 10:01:30, formatted in the current
				// culture.
				DateTime time = new DateTime(startTime.Ticks);
				time = time.AddSeconds((double)timestamp);
				line.SetValue("abs_time", time.ToString());

				input1Measure.UpdateReport(line, i);
				input1Display.UpdateReport(line, i);
				foreach(SupervAlarmPrototype a  in alarms)
				{
					a.UpdateReport(line, i);
				}
				foreach (SupervOutputPrototype o in outputs)
				{
					o.UpdateReport(line, i);
				}
			}

			// The device configuration is appended after the chart table.
			ulcos.PrintConfiguration(report);
		}

		/// <summary>
		/// Handles both VisibleChanged and CheckedChanged: the panel shows only when its separator
		/// is visible and checked, and then the flow panel height is recomputed.
		/// </summary>
		private void input1Separator_Changed(object sender, EventArgs e)
		{
			input1Panel.Visible = input1Separator.Visible && input1Separator.Checked;
			FixPanelHeight(mainFlowLayoutPanel);
		}

		private void output1Separator_Changed(object sender, EventArgs e)
		{
			output1Panel.Visible = output1Separator.Visible && output1Separator.Checked;
			FixPanelHeight(mainFlowLayoutPanel);
		}

		private void output2Separator_Changed(object sender, EventArgs e)
		{
			output2Panel.Visible = output2Separator.Visible && output2Separator.Checked;
			FixPanelHeight(mainFlowLayoutPanel);
		}

		protected override void OnLoad()
		{
			base.OnLoad();
		}

		/// <summary>
		/// Only alarm and output counts of exactly 1 or 2 create prototypes; any other count gives
		/// empty arrays and hidden panels. Prototype order follows the device's 1-based indexes.
		/// </summary>
		void InitializeCharts()
		{
			input1Measure = new Input1MeasurePrototype(ulcos.AnalogInput.MeasuredValueProperty);
			input1Display = new Input1DisplayPrototype(ulcos.AnalogInput);

			if(ulcos.AlarmsCount == 1)
			{
				// The alarm panel is shown here, but the visibility of each label is decided by
				// UpdateAlarms.
				alarmesPanel.Visible = true;
				alarms = new SupervAlarmPrototype[]
				{
					new Alarm1Prototype(ulcos.Alarms[1])
				};
			}
			else if(ulcos.AlarmsCount == 2)
			{
				alarmesPanel.Visible = true;
				alarms = new SupervAlarmPrototype[]
				{
					new Alarm1Prototype(ulcos.Alarms[1]),
					new Alarm2Prototype(ulcos.Alarms[2])
				};
			}
			else
			{
				alarmesPanel.Visible = false;
				alarms = new SupervAlarmPrototype[]	{};
			}

			if (ulcos.AnalogOutputsCount == 1)
			{
				output1Panel.Visible = true;
				output2Panel.Visible = false;
				outputs = new SupervOutputPrototype[]
				{
					new Output1Prototype(ulcos.AnalogOutputs[1])
				};
			}
			else if (ulcos.AnalogOutputsCount == 2)
			{
				output1Panel.Visible = true;
				output2Panel.Visible = true;
				outputs = new SupervOutputPrototype[]
				{
					new Output1Prototype(ulcos.AnalogOutputs[1]),
					new Output2Prototype(ulcos.AnalogOutputs[2])
				};
			}
			else
			{
				output1Panel.Visible = false;
				output2Panel.Visible = false;
				outputs = new SupervOutputPrototype[] {};
			}
		}

		/// <summary>
		/// Disposes every prototype before the base so the base releases its resources last.
		/// </summary>
		protected override void DisposeCharts()
		{
			input1Measure.Dispose();
			input1Display.Dispose();
			foreach(SupervAlarmPrototype al in alarms)
				al.Dispose();
			foreach (SupervOutputPrototype o in outputs)
				o.Dispose();
			base.DisposeCharts();
		}
	}
}
