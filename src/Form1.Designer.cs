using System.Drawing;
using System.Windows.Forms;
using TalsaZo.UI;

namespace TalsaZo
{
    partial class Form1
    {
        internal Label lblUserDataPath = new Label();
        internal Label lblWidgets = new Label();
        internal DoubleBufferedPanel pnlRanking = new DoubleBufferedPanel();
        internal ListBox lbEvents = new ListBox();
        internal Label lblCamera = new Label();
        internal NumericUpDown nudCameraType = new NumericUpDown();
        internal NumericUpDown nudCameraSeconds = new NumericUpDown();
        internal CheckBox cbExcludePit = new CheckBox();
        internal Button btStartCamera = new Button();
        internal Button btStopCamera = new Button();
        internal ComboBox cbTrackLocationProvider = new ComboBox();
        internal TextBox txtrF2WSPluginPort = new TextBox();
        internal Button btCallrF2WS = new Button();
        internal Button btStopCollectRadar = new Button();
        internal Label lblWeatherMessage = new Label();
        internal Label lblRadarCoordinate = new Label();

        private void InitializeComponent()
        {
            SuspendLayout();
            Place(lblUserDataPath, "lblUserDataPath", "User data folder: -", 12, 12, 760, 20);
            Place(lblWidgets, "lblWidgets", "Widgets: -", 12, 36, 760, 20);
            Place(pnlRanking, "pnlRanking", "", 12, 60, 360, 300);
            pnlRanking.Paint += pnlRanking_Paint;
            Place(lbEvents, "lbEvents", "", 384, 60, 388, 300);
            Place(lblCamera, "lblCamera", "Camera type, seconds:", 12, 374, 140, 20);
            Place(nudCameraType, "nudCameraType", "0", 156, 372, 50, 20);
            Place(nudCameraSeconds, "nudCameraSeconds", "", 212, 372, 60, 20);
            nudCameraSeconds.Minimum = 1;
            nudCameraSeconds.Maximum = 3600;
            nudCameraSeconds.Value = 10;
            Place(cbExcludePit, "cbExcludePit", "Exclude pit", 284, 372, 100, 24);
            Place(btStartCamera, "btStartCamera", "Start camera", 392, 370, 110, 26);
            btStartCamera.Click += btStartCamera_Click;
            Place(btStopCamera, "btStopCamera", "Stop camera", 508, 370, 110, 26);
            btStopCamera.Enabled = false;
            btStopCamera.Click += btStopCamera_Click;
            Place(cbTrackLocationProvider, "cbTrackLocationProvider", "", 12, 410, 180, 24);
            cbTrackLocationProvider.DropDownStyle = ComboBoxStyle.DropDownList;
            cbTrackLocationProvider.Items.AddRange(new object[] { "None", "Weather plugin", "Track of the loaded scene" });
            cbTrackLocationProvider.SelectedIndexChanged += cbTrackLocationProvider_SelectedIndexChanged;
            Place(txtrF2WSPluginPort, "txtrF2WSPluginPort", "", 204, 410, 120, 24);
            Place(btCallrF2WS, "btCallrF2WS", "Call weather plugin", 336, 408, 150, 26);
            btCallrF2WS.Click += btCallrF2WS_Click;
            Place(btStopCollectRadar, "btStopCollectRadar", "Stop radar", 492, 408, 110, 26);
            btStopCollectRadar.Enabled = false;
            btStopCollectRadar.Click += btStopCollectRadar_Click;
            Place(lblWeatherMessage, "lblWeatherMessage", "", 12, 444, 760, 20);
            Place(lblRadarCoordinate, "lblRadarCoordinate", "", 12, 468, 760, 20);
            ClientSize = new Size(784, 496);
            Name = "Form1";
            Text = "TalsaZo";
            FormClosed += Form1_FormClosed;
            ResumeLayout(false);
        }

        private void Place(Control control, string name, string text, int x, int y, int width, int height)
        {
            control.Name = name;
            control.Text = text;
            control.Location = new Point(x, y);
            control.Size = new Size(width, height);
            Controls.Add(control);
        }
    }
}
