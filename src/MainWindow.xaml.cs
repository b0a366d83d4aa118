using PortSIP;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.Web;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Threading;
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace irvoip
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, SIPCallbackEvents
    {
        private const int MAX_LINES = 9;  // Max lines(sessions)
        private const int LINE_BASE = 1;

        private System.Timers.Timer _timer_close;

        // Class Member
        private PortSIPLib _sdkLib;

        private int _CurrentlyLine = LINE_BASE;
        private Session[] _CallSessions = new Session[MAX_LINES];
        private bool first_caller = true;

        private bool _parametersOK = false;

        private bool _SIPInited = false;
        private bool _is_closing = false;

        public bool _abort { get; set; }

        public bool _is_mute = false;
        private bool _is_holded = false;

        private String _speaker_selected = "";
        private String _mic_selected = "";
        private IniFile _ini_conf = null;
        private IniFile _ini_stat = null;

        private TimeSpan TTotalCall;
        private DateTime TStartCall;

        private Int32 _nProcessID = 0;

        public bool _is_mute_on { get { return _is_mute; } }
      
        public int get_num_audioDevice()
        {
            int num = 0;
            String scope = String.Format("\\\\{0}\\root\\CIMV2", ".");

            System.Management.ManagementScope objectScope = new System.Management.ManagementScope(scope);

            System.Management.ObjectQuery objectQuery = new System.Management.ObjectQuery("SELECT * FROM Win32_SoundDevice");

            using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher(objectScope, objectQuery))
            using (System.Management.ManagementObjectCollection results = searcher.Get())
            {
                foreach (System.Management.ManagementObject service in results)
                {
                    num++;
                    service.Dispose();
                }
            }


            return num;
        }

        public void scrivi_statistiche(string chiave, string valore)
        {
            if(_ini_stat!=null)
            {
                _ini_stat.IniWriteValue(CommandLine.Parameters.GID, chiave, valore);
            }
        }

        public MainWindow()
        {
        
            Assembly a = Assembly.GetExecutingAssembly();
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(a.Location);
            GlobalVariables._Program_Version = info.FileVersion;
            

            _parametersOK = CommandLine.CheckParameters();

            ShowInTaskbar = false;
            Visibility = Visibility.Hidden;

            if (_parametersOK)
            {

                GlobalVariables.Fmain = this;
                

                _nProcessID = System.Diagnostics.Process.GetCurrentProcess().Id;

                _abort = false;

                

                InitializeComponent();

                l_stato.Content = "";


                if (CommandLine.Parameters.Show)
                {
                    ShowInTaskbar = true;
                    Visibility = Visibility.Visible;
                }else
                {
                    Window_Loaded(this, null);
                }

                

                
            }
            else
                Close();

        }

        public void check_close_app(object source, System.Timers.ElapsedEventArgs e)
        {
            _timer_close.Enabled = false;

            if (_is_closing)
            {
                closeApplication();

                _timer_close.Enabled = false;

            }
            else
                _timer_close.Enabled = true;
        }

        public void closeApplication()
        {

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(closeApplication));
                return;
            }
            else
            {
                this.Close();
             
            }
        }

        public void Update_l_stato_tag(string tag)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<string>(Update_l_stato_tag), tag);
                return;
            }
            else
            {
                l_stato.Tag = tag;
            }
        }


        public void UpdateHoldBlink(string holding)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<string>(UpdateHoldBlink), holding);
                return;
            }
            else
            {
                b_hold.Tag = holding;
            }
        }


        public void UpdateLabelStatus(string msg)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action<string>(UpdateLabelStatus), msg);
                return;
            }
            else
            {
                l_stato.Content = msg;
            }
        }



        /// <summary>
        /// Loads the configuration file given on the command line.
        /// </summary>
        /// <returns>none</returns>
        private void loadConfiguration()
        {
            


            UtilityVarie.log("Load Configuration settings", "log");

            if (CommandLine.Parameters.Configfilename != "")
            {
                _ini_conf = new IniFile(CommandLine.Parameters.Configfilename);
                _speaker_selected = _ini_conf.IniReadValue("IrVoIP", "SpeakerSelected");
                _mic_selected = _ini_conf.IniReadValue("IrVoIP", "MicrophonesSelected");
            }


        }

        private void loadDevices()
        {
            if (!_SIPInited)
                return;

            UtilityVarie.log("Load devices", "log");

            /////////Audio select//////////////
            int num = _sdkLib.getNumOfPlayoutDevices();
            int i = 0,indexc=0;
            for (i = 0; i < num; i++)
            {
                StringBuilder DeviceName = new StringBuilder();
                DeviceName.Length = 256;

                if (_sdkLib.getPlayoutDeviceName(i, DeviceName, 256) == 0)
                {
                    ComboBoxSpeakers.Items.Add(DeviceName.ToString());

                    if (_speaker_selected == DeviceName.ToString())
                        indexc = i;
                        
                }
            }
            ComboBoxSpeakers.SelectedIndex = indexc;
            indexc = 0;

            num = _sdkLib.getNumOfRecordingDevices();
            for (i = 0; i < num; i++)
            {
                StringBuilder DeviceName = new StringBuilder();
                DeviceName.Length = 256;

                if (_sdkLib.getRecordingDeviceName(i, DeviceName, 256) == 0)
                {
                    ComboBoxMicrophones.Items.Add(DeviceName.ToString());

                    if (_mic_selected == DeviceName.ToString())
                        indexc = i;
                }
            }
            ComboBoxMicrophones.SelectedIndex = indexc;

            //Volumes////
            sliderSpeaker.Value = _sdkLib.getSpeakerVolume();

            sliderMicrophone.Value = _sdkLib.getMicVolume();
        }

        private void InitDefaultAudioCodecs()
        {
            //Initial audio codec settings
            if (!_SIPInited)
            {
                return;
            }

            _sdkLib.clearAudioCodec();
            _sdkLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_PCMU);
            _sdkLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_PCMA);
            _sdkLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_G729);

            //DTMF must enable, otherwise can't sendDTMF in the method -  sendDtmf
            _sdkLib.addAudioCodec(AUDIOCODEC_TYPE.AUDIOCODEC_DTMF);
        }
        
        private string getLocalIP()
        {
            //Retrieve Local IP address
            StringBuilder localIP = new StringBuilder();
            localIP.Length = 64;
            int nics = _sdkLib.getNICNums();
            int i;
            for (i = 0; i < nics; i++)
            {
                _sdkLib.getLocalIpAddress(i, localIP, 64);
                if (localIP.ToString().IndexOf(":") == -1) // ignore the IPv6 IP address
                    break;
            }
            return localIP.ToString();
        }

        public bool initializeVoIP(int port)
        {
            bool rt = false;
            try
            {
                _sdkLib = new PortSIPLib(0, 0, this);

                _sdkLib.createCallbackHandlers();

                //trying to init the SDK, if failure return error code.
                //Note: if register to a proxy server failure, the SDK maybe continue try registering at background until register successfully
                string savefilepath = GlobalVariables._program_data_path;
                string product = "PortSIP VoIP SDK 11.2";

                String optStatfile = String.Empty;
                int sdkInitOptions = 0;

                //If set it 1, means Audio will playout via iPhone speaker not the receiver when you are using the VoIP Build-in Audio device.
                int loudSpeaker = 0;
                if(get_num_audioDevice()==0)
                {
                    loudSpeaker = 1;
                    UtilityVarie.log("No Audio Device (Virtual)", "log");

                }

                int maxCallLine = MAX_LINES;  // 9 lines, SIP SDK support Max 9 lines for same time.

                int initValue = _sdkLib.initialize(TRANSPORT_TYPE.TRANSPORT_UDP,
                                PORTSIP_LOG_LEVEL.PORTSIP_LOG_NONE,
                                savefilepath,
                                maxCallLine,
                                product,
                                loudSpeaker,
                                sdkInitOptions);

                if (initValue != 0)
                {
                    _sdkLib.releaseCallbackHandlers();
                    UtilityVarie.log("Failed to initialize the SDK.", "log");

                    UpdateLabelStatus("Inizializzazione componente fallita!!");

                    return rt;
                }


                UtilityVarie.log("Iinitialized OK", "log");
                UpdateLabelStatus("Inizializzato!");


                _SIPInited = true;


                loadConfiguration();

                loadDevices();

                string localIP = getLocalIP();

                string username = CommandLine.Parameters.UserName;
                string authName = string.Empty;
                string password = string.Empty;
                string userdomain = string.Empty;
                string displayname = CommandLine.Parameters.UserName;
                string onlydomain = string.Empty;

                String optsipURL = string.Empty;
                int localSipPort = port;
                int result = 0;
                int optTLScertificate = 0;

                //Set user information.
                initValue = _sdkLib.setUser(username,
                                   displayname,
                                   authName,
                                   password,
                                   localIP,  // Local IP address
                                   localSipPort,	   // Local SIP Port
                                   "",
                                   "",
                                   result,
                                   optsipURL,  // optional
                                   optTLScertificate,  // 
                                   onlydomain,
                                   0);
                if (initValue != 0)
                {
                    _sdkLib.unInitialize();
                    _sdkLib.releaseCallbackHandlers();
                    _SIPInited = false;


                    UtilityVarie.log("setUser failure : COD " + initValue, "Information");

                }
                else
                {
                    rt = true;
                    UtilityVarie.log("Succeeded set user information.", "log");

                    int lic = _sdkLib.setLicenseKey(GlobalVariables.licenseKey);
                    if (lic == PortSIP_Errors.ECoreTrialVersionLicenseKey)
                        Title = Title+" <Trial Version>";
                    else if (lic == PortSIP_Errors.ECoreWrongLicenseKey)
                        Title = Title + " <Wrong Version>";

                    InitDefaultAudioCodecs();
                }
            }
            catch (Exception obj)
            {
                UtilityVarie.log("Errore inizializzazione: "+ obj.Message, "Information");

                UpdateLabelStatus("Errore inizializzazione DLL");
                
            }
            return rt;
        }



        

        private void AnswerCalling()
        {
            if (!_SIPInited)
                return;

            bool found = false;
            int num_try = 0;
            while( !found && num_try<5)
            {
                // Check the incoming call on current line
                if (!_CallSessions[_CurrentlyLine].getRecvCallState())
                {

                    UpdateLabelStatus("In attesa di una chiamata..");

                    UtilityVarie.log("No incoming call on current line, please switch a line.", "log");
                    Thread.Sleep(500);
                    num_try++;
                }else
                {



                    _CallSessions[_CurrentlyLine].setRecvCallState(false);
                    _CallSessions[_CurrentlyLine].setSessionState(true);

                    bool videoCall = false;
                    int ret = _sdkLib.answerCall(_CallSessions[_CurrentlyLine].getSessionId(), videoCall);
                    if (ret == 0)
                    {
                        string logMsg = "Line " + _CurrentlyLine.ToString();
                        logMsg += ": Call established";
                        UtilityVarie.log(logMsg, "log");
                        UpdateLabelStatus("In Linea");
                        found = true;
                    }
                    else
                    {
                        _CallSessions[_CurrentlyLine].reset();

                        string logMsg = "Line " + _CurrentlyLine.ToString();
                        logMsg += ": Failed to answer call.";
                        UtilityVarie.log(logMsg, "log");
                        UpdateLabelStatus("Impossibile rispondere alla chiamata.");
                    }
                }
            }
            if(!found)
            {
                _is_closing = true;


            }
                

        }

        private void sendCalling()
        {
            UtilityVarie.log("Sending call..", "log");


            _sdkLib.setAudioDeviceId(ComboBoxMicrophones.SelectedIndex, ComboBoxSpeakers.SelectedIndex);


            string callee = "sip:" + CommandLine.Parameters.Remote_UserName + "@" + CommandLine.Parameters.Remote_IP + ":" + CommandLine.Parameters.Remote_PORT;

            bool bSendSDP = true;
            bool videoCall = false;

            int sessionId = _sdkLib.call(callee, bSendSDP, videoCall);


            if (sessionId <= 0)
            {
                UtilityVarie.log("Failed to call", "log");
                UpdateLabelStatus("Chiamata Fallita!");
                _is_closing = true;
            }
            else
            {
                _CallSessions[_CurrentlyLine].setSessionId(sessionId);
                _CallSessions[_CurrentlyLine].setSessionState(true);

                string logMsg = "Line " + _CurrentlyLine.ToString() + ": Calling...";
                UtilityVarie.log(logMsg, "log");
                UpdateLabelStatus("Chiamata in corso..");


            }


        }

        private void RunConnectProcedure()
        {
            _timer_close = new System.Timers.Timer();
            _timer_close.Elapsed += new System.Timers.ElapsedEventHandler(this.check_close_app);
            _timer_close.Interval = 500;
            _timer_close.Enabled = true;


            if (_parametersOK)
            {


                GlobalVariables._program_data_path = UtilityVarie.getProgramDataPath() + "\\IxlebexRemote\\clishare\\";
                GlobalVariables._default_log_path = GlobalVariables._program_data_path + "log\\";



                if (CommandLine.Parameters.Logfolder == "")
                {
                    if (System.IO.Directory.Exists(GlobalVariables._program_data_path) == false)
                        System.IO.Directory.CreateDirectory(GlobalVariables._program_data_path);

                    if (System.IO.Directory.Exists(GlobalVariables._default_log_path) == false)
                        System.IO.Directory.CreateDirectory(GlobalVariables._default_log_path);

                }
                else
                {
                    if (CommandLine.Parameters.Statfilename != "")
                    {
                        _ini_stat = new IniFile(CommandLine.Parameters.Logfolder + CommandLine.Parameters.Statfilename);
                    }
                }
                

                //Initialize the VoIP Engine.
                if (!initializeVoIP(CommandLine.Parameters.Port))
                {
                    _is_closing = true;
                    return;
                }


                switch (CommandLine.Parameters.Command)
                {
                    case "SEND":
                        sendCalling();
                        break;

                    case "RECEIVE":
                       
                        int i = _sdkLib.createConference(System.IntPtr.Zero, 0, 0, false);
                        if (i == 0)
                        {
                            UtilityVarie.log("Waiting for a call..", "log");
                            UpdateLabelStatus("In attesa di una chiamata..");
                        }
                        else
                        {
                            UtilityVarie.log("Conference error: " + i, "log");
                            UpdateLabelStatus("Impossibile creare la conferenza..");
                            _is_closing = true;
                        }

                        break;
                }

            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Rect workingArea = SystemParameters.WorkArea;

            Left = workingArea.Right - Width;
            Top = 0;

            Title = "Ixlebex IrVoIP [" + GlobalVariables._Program_Version + "] ";

            l_mute_on.Tag = "0";

            //Firstly, reset all parameters.
            int i = 0;
            for (i = 0; i < MAX_LINES; i++)
            {
                _CallSessions[i] = new Session();
                _CallSessions[i].reset();
            }
            _SIPInited = false;
            _CurrentlyLine = LINE_BASE;
            RunConnectProcedure();
        }

        private void PART_TITLEBAR_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void PART_CLOSE_Click(object sender, RoutedEventArgs e)
        {
            b_close_Click(sender, e);
        }

        private void PART_MINIMIZE_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void sliderSpeaker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_SIPInited)
                return;


            _sdkLib.setSpeakerVolume((int)e.NewValue);
        }

        private void sliderMicrophone_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_SIPInited)
                return;


            _sdkLib.setMicVolume((int)e.NewValue);
        }



        

        private string GetString(byte[] bytes)
        {

            return Encoding.Default.GetString(bytes);
        }

        private void ComboBoxSpeakers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(_SIPInited)
            {
                _sdkLib.setAudioDeviceId(ComboBoxMicrophones.SelectedIndex, ComboBoxSpeakers.SelectedIndex);
                if (_ini_conf != null)
                    _ini_conf.IniWriteValue("IrVoIP", "SpeakerSelected", this.ComboBoxSpeakers.SelectedValue.ToString());
            }

        }

        private void ComboBoxMicrophones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_SIPInited)
            {
                _sdkLib.setAudioDeviceId(ComboBoxMicrophones.SelectedIndex, ComboBoxSpeakers.SelectedIndex);
                if (_ini_conf != null)
                    _ini_conf.IniWriteValue("IrVoIP", "MicrophonesSelected", this.ComboBoxMicrophones.SelectedValue.ToString());
            }
        }

        private void b_close_Click(object sender, RoutedEventArgs e)
        {
            
            if (!_SIPInited)
                return;

            if (CommandLine.Parameters.Command == "SEND")
            {
                // Current Line has existing call, hang up it.
                if (_CallSessions[_CurrentlyLine].getSessionState())
                {
                    _sdkLib.hangUp(_CallSessions[_CurrentlyLine].getSessionId());
                    _CallSessions[_CurrentlyLine].reset();
                    string logMsg = "Line " + _CurrentlyLine.ToString() + ": Hang up";

                    UpdateLabelStatus("Chiamata chiusa");
                }
            }

            if (CommandLine.Parameters.Command == "RECEIVE")
            {
                // first we want to hold all sessions

                for (int i = LINE_BASE; i < MAX_LINES; i++)
                {
                    if (_CallSessions[i].getSessionState() && !_CallSessions[i].getHoldState())
                    {
                        int session_id = _CallSessions[i].getSessionId();
                        _sdkLib.hold(session_id);
                        _CallSessions[i].setHoldState(true);

                    }
                }
                
                _sdkLib.destroyConference();

                for (int i = LINE_BASE; i < MAX_LINES; i++)
                {
                    if (_CallSessions[i].getSessionState())
                    {
                        _sdkLib.hangUp(_CallSessions[i].getSessionId());
                        _CallSessions[i].reset();

                    }
                }

            }
            
            this.Close();

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {


            TTotalCall = TStartCall == DateTime.MinValue ? TimeSpan.Zero : DateTime.Now - TStartCall;
            scrivi_statistiche("Durata Chiamata", TTotalCall.TotalSeconds.ToString());
            if (!_SIPInited)
                return;

            for (int i = LINE_BASE; i < MAX_LINES; i++)
            {
                if (_CallSessions[i].getRecvCallState())
                {
                    // we are refusing this incoming call.
                    _sdkLib.rejectCall(_CallSessions[i].getSessionId(), 486);
                }
                else if (_CallSessions[i].getSessionState())
                {
                    // hangup the exist connected call.
                    _sdkLib.hangUp(_CallSessions[i].getSessionId());
                }
                _CallSessions[i].reset();
            }

            //Disconnect the connection to remote server.
            if (_SIPInited)
            {
                _sdkLib.unInitialize();
                _sdkLib.releaseCallbackHandlers();

                _SIPInited = false;
            }
            
            _CurrentlyLine = LINE_BASE;
            this.ComboBoxSpeakers.Items.Clear();
            this.ComboBoxMicrophones.Items.Clear();

        }

        private void b_mute_Click(object sender, RoutedEventArgs e)
        {

            if (!_SIPInited)
                return;

            _is_mute = !_is_mute;
            
            if(_is_mute)
            {
                b_mute.Tag = "1";
                b_mute.ToolTip = "Mute OFF";
                l_mute_on.Tag = "1";
            }
            else
            {
                b_mute.Tag = "0";
                l_mute_on.Tag = "0";
                b_mute.ToolTip = "Mute ON";
            }

            _sdkLib.muteMicrophone(_is_mute);
           
        }

        private void b_hold_Click(object sender, RoutedEventArgs e)
        {

            if (!_SIPInited)
                return;
            if(_is_holded)
            {
                return;
            }
                

            // find if exist established call
            for (int i = LINE_BASE; i < MAX_LINES; i++)
            {
                if (_CallSessions[i].getSessionState())
                {

                    if (_CallSessions[i].getHoldState())
                    {
                        int ret = _sdkLib.unHold(_CallSessions[i].getSessionId());
                        if (ret != 0)
                        {
                            string logMsg = "Line " + i.ToString();
                            logMsg += ": Un-Hold failure.";
                            UtilityVarie.log(logMsg, "log");
                            return;
                        }

                        _CallSessions[i].setHoldState(false);
                        string logMsg1 = "Line " + i.ToString();
                        logMsg1 += ": Un-Hold";
                        UtilityVarie.log(logMsg1, "log");

                        UpdateLabelStatus("In Linea");

                        b_hold.Tag = "0";
                        l_stato.Tag = "0";
                    }else
                    {
                        int ret = _sdkLib.hold(_CallSessions[i].getSessionId());

                        if (ret != 0)
                        {
                            string logMsg = "Line " + i.ToString();
                            logMsg += ": hold failure.";
                            UtilityVarie.log(logMsg, "log");

                            return;
                        }

                        _CallSessions[i].setHoldState(true);
                        string logMsg2 = "Line " + i.ToString();
                        logMsg2 += ": hold";
                        UtilityVarie.log(logMsg2, "log");

                        UpdateLabelStatus("In pausa!");

                        b_hold.Tag = "1";
                        l_stato.Tag = "1";
                    }

                }
            }
        }

        private void joinConference(int index)
        {
            if (!_SIPInited)
                return;

            _sdkLib.joinToConference(_CallSessions[index].getSessionId());

            if (_CallSessions[index].getHoldState())
            {
                // resume the call
                _sdkLib.unHold(_CallSessions[index].getSessionId());
                _CallSessions[index].setHoldState(false);
            }
        }


        private int findSession(int sessionId)
        {
            int found = -1;
            for (int i = LINE_BASE; i < MAX_LINES; i++)
            {
                if (_CallSessions[i].getSessionId() == sessionId)
                {
                    found = i;
                    break;
                }
            }
            return found;
        }


        /**
 * Registration Server Callback
 *
 *
 * return 0 if the process was successed.
 */
        public int onRegisterSuccess(int callbackIndex, int callbackObject, string  statusText, int statusCode)
        {
            UtilityVarie.log("Registration succeeded", "log");
            return 0;
        }

        /**
         * Registration Server Callback
         *
         *
         * return: return 0 if the process was successed.
         *
         */
        public int onRegisterFailure(int callbackIndex, int callbackObject, string statusText, int statusCode)
        {
            UtilityVarie.log("Registration failure", "log");
            return 0;
        }





        /**
         * Invite session callback
         *
         * Hint, if the method return non zero refuse incoming call
         *
         * return: 0 if success or -1 if there is no line to rejest call.
         */
        public int onInviteIncoming(int callbackIndex,
                                    int callbackObject,
                                    int sessionId,
                                    string callerDisplayName,
                                    string caller,
                                    string calleeDisplayName,
                                    string callee,
                                    string audioCodecNames,
                                    string videoCodecNames,
                                    bool existsAudio,
                                    bool existsVideo)
        {
            int index = -1;


            // assign the ID to the new current line.

            // Find one line to answer this call..
            for (int i = LINE_BASE; i < MAX_LINES; i++)
            {
                if (!_CallSessions[i].getSessionState() &&
                    !_CallSessions[i].getRecvCallState())
                {
                    // we have found a idle line

                    index = i;

                    _CallSessions[i].setRecvCallState(true);

                    break;
                }
            }

            //  didn't find a idle line
            if (index == -1)
            {
                // Reject the call.
                _sdkLib.rejectCall(sessionId, 486);
                return 0;
            }

            if (existsVideo)
            {

            }

            if (existsAudio)
            {

            }

            _CallSessions[index].setSessionId(sessionId);

            // Auto answer the incoming call

            string logMsg = "";


            //看是否有其他的连结存在
            bool hasCalls = false;
            for (int i = LINE_BASE; i < MAX_LINES; i++)
            {
                if (_CallSessions[i].getSessionState())
                {
                    hasCalls = true;
                    break;
                }
            }

            bool bVideo = false;

            if (existsVideo)
            {

            }

            // Auto answer

            _CallSessions[index].setRecvCallState(false);
            _CallSessions[index].setSessionState(true);


            // Answer the call
            int ret = _sdkLib.answerCall(_CallSessions[index].getSessionId(), bVideo);
            if (ret == 0)
            {
                logMsg = "Line " + index.ToString();
                logMsg += ": Answered call by Auto answer ";


                UpdateLabelStatus("Riposta in corso alla chiamata");

                // We are in the conference and hold the current call
                if (_CallSessions[index].getSessionState())
                {
                    joinConference(index);
                }

                if (first_caller)
                {

                    TStartCall = DateTime.Now;
                    first_caller = false;
                }

                scrivi_statistiche("Chiamante", callerDisplayName);
            }
            else
            {
                _CallSessions[index].reset();

                logMsg = "Line " + index.ToString();
                logMsg += ": Answered call failed by Auto answer : " + ret;

                UpdateLabelStatus("Riposta non riuscita alla chiamata");
            }


            UtilityVarie.log(logMsg, "log");

            return 0;

           

        }

        /**
         * When a outgoing call is trying, this callback will be triggered.
         *
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteTrying(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {

                return 0;
            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Call is trying...";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        /**
         * When session process is in progress, this callback event will occured.
         *
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteSessionProgress(int callbackIndex,
                                           int callbackObject,
                                           int sessionId,
                                           string audioCodecNames,
                                           string videoCodecNames,
                                           bool existsEarlyMedia,
                                           bool existsAudio,
                                           bool existsVideo)
        {
            int found = this.findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            if (existsVideo)
            {

            }

            if (existsAudio)
            {

            }

            _CallSessions[found].setSessionState(true);

            string logMsg = "Line " + found.ToString();
            logMsg += ": Call session progress.";
            UtilityVarie.log(logMsg, "log");


            _CallSessions[found].setEarlyMedia(existsEarlyMedia);

            return 0;
        }


        /**
         *  When session ringing, this callback event will occured.
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteRinging(int callbackIndex, int callbackObject, int sessionId, string statusText, int statusCode)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            if (!_CallSessions[found].hasEarlyMedia())
            {

            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Ringing...";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        /**
         *  When the call is answered, this callback event will occured.
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteAnswered(int callbackIndex,
                                    int callbackObject,
                                    int sessionId,
                                    string callerDisplayName,
                                    string caller,
                                    string calleeDisplayName,
                                    string callee,
                                    string audioCodecNames,
                                    string videoCodecNames,
                                    bool existsAudio,
                                    bool existsVideo)
        {
            int found = this.findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            if (existsVideo)
            {

            }

            if (existsAudio)
            {

            }

            _CallSessions[found].setSessionState(true);

            string logMsg = "Line " + found.ToString();
            logMsg += ": Call established";
            TStartCall = DateTime.Now;


            UtilityVarie.log(logMsg, "log");

            UpdateLabelStatus("In Linea");


            TStartCall = DateTime.Now;

            // If the call is created by REFER, and the call is established,
            // Just disable the "REFER" flag.
            if (_CallSessions[found].isReferCall())
            {
                _CallSessions[found].setReferCall(false, 0);
            }

            return 0;
        }

        /**
         * When invite session faile, this callback event will occured.
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteFailure(int callbackIndex, int callbackObject, int sessionId, string reason, int code)
        {
            // Find the failed line...
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": call failure, ";
            logMsg += reason;
            logMsg += ", ";
            logMsg += code.ToString();


            UpdateLabelStatus("Call failure");
            UtilityVarie.log(logMsg, "log");

            // Check if this call is create by refer and the REFER is processing.
            // If it is, recover the call that started by REFER.
            if (_CallSessions[found].isReferCall())
            {
                int originCallLine = -1;
                for (int i = LINE_BASE; i < MAX_LINES; i++)
                {
                    if (_CallSessions[i].getSessionId() == _CallSessions[found].getOriginCallSessionId())
                    {
                        originCallLine = i;
                        break;
                    }
                }
                if (originCallLine != -1)
                {
                    // unhold origin  call
                    this._sdkLib.unHold(_CallSessions[found].getOriginCallSessionId());
                    _CallSessions[originCallLine].setHoldState(false);

                    this._CurrentlyLine = originCallLine;

                    logMsg = "Current line is set to: ";
                    logMsg += _CurrentlyLine.ToString();


                    UtilityVarie.log(logMsg, "log");

                }
            }

            _CallSessions[found].reset();


            return 0;
        }

        /**
         * When session is updated, this callback event will occured.
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteUpdated(int callbackIndex,
                                   int callbackObject,
                                   int sessionId,
                                   string audioCodecNames,
                                   string videoCodecNames,
                                   bool existsAudio,
                                   bool existsVideo)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            if (existsVideo)
            {

            }

            if (existsAudio)
            {

            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Call is updated";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        /**
         * When session is Connected, this callback event will occured.
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteConnected(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Call is connected";
            UtilityVarie.log(logMsg, "log");

            UpdateLabelStatus("In Linea");
            return 0;

        }

        /**
         * Call have been forwarded.
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteBeginingForward(int callbackIndex, int callbackObject, string forwardTo)
        {
            string logMsg = "Call has been forwarded to: ";
            logMsg += forwardTo;
            UtilityVarie.log(logMsg, "log");
            return 0;
        }

        /**
         * When session was closed, this callback event will occured.
         *
         * return: return 0 if the process was successed.
         */
        public int onInviteClosed(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            _CallSessions[found].reset();

            string logMsg = "Line " + found.ToString();
            logMsg += ": Call closed";
            UtilityVarie.log(logMsg, "log");


            bool remove = false;
            for (int i = LINE_BASE; i < MAX_LINES; i++)
            {
                if (_CallSessions[i].getSessionState() || _CallSessions[i].getRecvCallState())
                {
                    remove = true;
                    break;
                }
            }

            _is_closing = !remove;

            if (_is_closing)
                UpdateLabelStatus("Chimata Chiusa");

            return 0;
        }

        //Remote hold the call
        public int onRemoteHold(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);

            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Placed on hold by remote.";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        //Remote Unhold the call
        public int onRemoteUnHold(int callbackIndex,
                                  int callbackObject,
                                  int sessionId,
                                  string audioCodecNames,
                                  string videoCodecNames,
                                  bool existsAudio,
                                  bool existsVideo)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Take off hold by remote.";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        /**
         * Received REFER request, user can create a new call to party that referred in this
         * event.
         */
        public int onReceivedRefer(int callbackIndex,
                                   int callbackObject,
                                   int sessionId,
                                   int referId,
                                   string to,
                                   string from,
                                   string referSipMessage)
        {
            int originCallLine = findSession(sessionId);
            if (originCallLine == -1)
            {
                //
                // Cannot Create line for this refer call.
                //
                this._sdkLib.rejectRefer(referId);

                return 0;
            }

            string logMsg = "Received REFER on line ";
            logMsg += originCallLine.ToString();
            logMsg += ", refer to ";
            logMsg += to;
            UtilityVarie.log(logMsg, "log");

            //
            // Create a new call to refer the call.
            //

            int referCallSession = _sdkLib.acceptRefer(referId, referSipMessage);
            if (referCallSession <= 0)
            {

                logMsg = "Failed to accept REFER on line ";
                logMsg += originCallLine.ToString();
                UtilityVarie.log(logMsg, "log");
            }
            else
            {
                //
                // Close old session
                //

                this._sdkLib.hangUp(_CallSessions[originCallLine].getSessionId());
                _CallSessions[originCallLine].reset();

                _CallSessions[originCallLine].setSessionId(referCallSession);
                _CallSessions[originCallLine].setSessionState(true);
                

                UtilityVarie.log(logMsg, "log");

            }

            return 0;
        }

        /**
         * The REFER Request was accepted by server previous created by refer.
         */
        public int onReferAccepted(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line ";
            logMsg += found.ToString();
            logMsg += ", the REFER was accepted";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        /**
         * The REFER Request is declined by remote server!
         */
        public int onReferRejected(int callbackIndex, int callbackObject, int sessionId, string reason, int code)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line ";
            logMsg += found.ToString();
            logMsg += ", the REFER was rejected";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        /**
         * When a transfer request (blind-transfer or attended-transfer) to callee,
         * the callee's SIP-Server will notify the transfer result.
         */
        public int onTransferTrying(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Transfer Trying";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        public int onTransferRinging(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Transfer Ringing";
            UtilityVarie.log(logMsg, "log");
            return 0;
        }

        public int onACTVTransferSuccess(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            // Transfer request accepted, hang up current call.
            _sdkLib.hangUp(_CallSessions[found].getSessionId());
            _CallSessions[found].reset();

            string logMsg = "Line " + found.ToString();
            logMsg += ": Transfer succeeded, call closed.";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        public int onACTVTransferFailure(int callbackIndex, int callbackObject, int sessionId, string reason, int code)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Line " + found.ToString();
            logMsg += ": Transfer failure";
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        /**
         * When received an SIP message, this callback will occur.
         * Also, we can update reveived signaling or cancel it.
         */
        public int onReceivedSignaling(int callbackIndex, int callbackObject, int sessionId, StringBuilder signaling)
        {
            return 0;
        }

        /**
         * When sending SIP message, this callback will occur.
         * Also, we can update sending signaling or cancel it.
         */
        public int onSendingSignaling(int callbackIndex, int callbackObject, int sessionId, StringBuilder signaling)
        {
            return 0;
        }

        /**
         * Waiting the voice message box.
         */
        public int onWaitingVoiceMessage(int callbackIndex,
                                         int callbackObject,
                                         string messageAccount,
                                         int urgentNewMessageCount,
                                         int urgentOldMessageCount,
                                         int newMessageCount,
                                         int oldMessageCount)
        {
            string logMsg = messageAccount;
            logMsg += " has voice message.";
            UtilityVarie.log(logMsg, "log");
            return 0;
        }

        /**
         * Waiting the fax message box.
         */
        public int onWaitingFaxMessage(int callbackIndex,
                                       int callbackObject,
                                       string messageAccount,
                                       int urgentNewMessageCount,
                                       int urgentOldMessageCount,
                                       int newMessageCount,
                                       int oldMessageCount)
        {
            string logMsg = messageAccount;
            logMsg += " has FAX message.";
            UtilityVarie.log(logMsg, "log");
            return 0;
        }
        
        /**
         * Recived the DTMF tone callback.
         */
        public int onRecvDtmfTone(int callbackIndex, int callbackObject, int sessionId, int tone)
        {
            int found = this.findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string toneStr;
            switch (tone)
            {
                case 10:
                    toneStr = "*";
                    break;
                case 11:
                    toneStr = "#";
                    break;
                case 12:
                    toneStr = "A";
                    break;
                case 13:
                    toneStr = "B";
                    break;
                case 14:
                    toneStr = "C";
                    break;
                case 15:
                    toneStr = "D";
                    break;
                case 16:
                    toneStr = "FLASH";
                    break;
                default:
                    toneStr = tone.ToString();
                    break;
            }
            string recvedTone = "Received DTMF Tone: ";
            recvedTone += toneStr;
            recvedTone += " on line ";
            recvedTone += found.ToString();
            UtilityVarie.log(recvedTone, "log");

            return 0;
        }

        /**
         * The presence(CatalogManager.PS_PUBLICATION) received
         */
        public int onPresenceRecvSubscribe(int callbackIndex, int callbackObject, int subscribeId, string fromDisplayName, string from, string subject)
        {
            return 0;
        }

        /**
         * The contact(buddy) online
         */
        public int onPresenceOnline(int callbackIndex, int callbackObject, string fromDisplayName, string from, string stateText)
        {
            return 0;
        }

        /**
         * The contact(buddy) offline
         */
        public int onPresenceOffline(int callbackIndex, int callbackObject, string fromDisplayName, string from)
        {
            return 0;
        }

        /**
         * Received OPTIONS message.
         */
        public int onRecvOptions(int callbackIndex, int callbackObject, StringBuilder optionsMessage)
        {
            return 0;
        }

        /**
         * Received INFO message.
         */
        public int onRecvInfo(int callbackIndex, int callbackObject, StringBuilder infoMessage)
        {
            string logMsg = "Received a INFO message: ";
            logMsg += infoMessage.ToString();
            MessageBox.Show(logMsg, "Received a INFO message.");
            return 0;
        }

        /**
         * Received MESSAGE message
         * Turn off: PortSIP_SDK_OfUA::onRecvInDialogMessage
         *
         */
        public int onRecvMessage(int callbackIndex,
                                 int callbackObject,
                                 int sessionId,
                                 string mimeType,
                                 string subMimeType,
                                 byte[] messageData,
                                 int messageDataLength)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Received a MESSAGE message on line ";
            logMsg += found.ToString();
            if (mimeType == "text" && subMimeType == "plain")
            {
                string content = GetString(messageData);
            } else if (mimeType == "application" && subMimeType == "vnd.3gpp.sms")
            {
                // The sms data is binary in "messageData".
            } else if (mimeType == "application" && subMimeType == "vnd.3gpp2.sms")
            {
                // The sms data is binary in "messageData".
            }
            MessageBox.Show(logMsg, "Received a MESSAGE message");

            return 0;
        }

        /**
         * Received out of dialog MESSAGE message
         * Turn off: PortSIP_SDK_OfUA::onRecvMessageNewDialog
         *
         */
        public int onRecvOutOfDialogMessage(int callbackIndex,
                                            int callbackObject,
                                            string fromDisplayName,
                                            string from,
                                            string toDisplayName,
                                            string to,
                                            string mimeType,
                                            string subMimeType,
                                            byte[] messageData,
                                            int messageDataLength)
        {
            string logMsg = "Received a message(out of dialog) from ";
            logMsg += from;
            if (mimeType == "text" && subMimeType == "plain")
            {
                string content = GetString(messageData);
            }
            else if (mimeType == "application" && subMimeType == "vnd.3gpp.sms")
            {
                // The sms data is binary in "messageData".
            }
            else if (mimeType == "application" && subMimeType == "vnd.3gpp2.sms")
            {
                // The sms data is binary in "messageData".
            }
            MessageBox.Show(logMsg, "Received a out of dialog MESSAGE message");

            return 0;
        }

        /**
         * Send MESSAGE message support the custom mime type and contents.
         *
         * when receive the message the server only return "SIP/2.0 200 ok";
         */
        public int onSendMessageSuccess(int callbackIndex, int callbackObject, int sessionId, int messageId)
        {
            return 0;

        }

        /**
         * Send MESSAGE message failure.
         */
        public int onSendMessageFailure(int callbackIndex, int callbackObject, int sessionId, int messageId, string reason, int code)
        {
            return 0;
        }

        /**
         * Send out of message successful
         */
        public int onSendOutOfDialogMessageSuccess(int callbackIndex,
                                                   int callbackObject,
                                                   int messageId,
                                                   string fromDisplayName,
                                                   string from,
                                                   string toDisplayName,
                                                   string to)
        {
            return 0;
        }

        /**
         * Send out of message failure
         */
        public int onSendOutOfDialogMessageFailure(int callbackIndex,
                                                   int callbackObject,
                                                   int messageId,
                                                   string fromDisplayName,
                                                   string from,
                                                   string toDisplayName,
                                                   string to,
                                                   string reason,
                                                   int code)
        {
            return 0;
        }

        public int onPlayAudioFileFinished(int callbackIndex, int callbackObject, int sessionId, string fileName)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Play audio file - ";
            logMsg += fileName;
            logMsg += " end on line: ";
            logMsg += found.ToString();
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        public int onPlayVideoFileFinished(int callbackIndex, int callbackObject, int sessionId)
        {
            int found = findSession(sessionId);
            if (found == -1)
            {
                return 0;
            }

            string logMsg = "Play video file end on line: ";
            logMsg += found.ToString();
            UtilityVarie.log(logMsg, "log");

            return 0;
        }

        
        /**
         *
         * rtpPacket: RTP packet data
         * packetSize: data size
         *
         * If you want to modify the package in RTP layer, you can return a new packet
         *
         */
        public int onReceivedRtpPacket(IntPtr callbackObject, int sessionId, bool isAudio, byte[] RTPPacket, int packetSize)
        {
            return 0;

        }

        /**
         *
         * if SetDoNotOverrideSendingRTPpacket() is called, this method will be called before SDK sending
         * RTP packet.
         *
         * RTPPacket: RTP packet data
         * packetSize: data size
         *
         * If you want to modify the package in RTP layer, you can return a new packet one it.
         *
         */
        public int onSendingRtpPacket(IntPtr callbackObject, int sessionId, bool isAudio, byte[] RTPPacket, int packetSize)
        {
            return 0;
        }

        public int onAudioRawCallback(IntPtr callbackObject, int sessionId, int callbackType, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] byte[] data, int dataLength, int samplingFreqHz)
        {
            AUDIOSTREAM_CALLBACK_MODE type = (AUDIOSTREAM_CALLBACK_MODE)callbackType;
            if(type == AUDIOSTREAM_CALLBACK_MODE.AUDIOSTREAM_LOCAL_MIX)
            {
                // Will be played
            }else if(type == AUDIOSTREAM_CALLBACK_MODE.AUDIOSTREAM_REMOTE_MIX ) {
                // Played via remote party
            }
            else if (type == AUDIOSTREAM_CALLBACK_MODE.AUDIOSTREAM_LOCAL_PER_CHANNEL)
            {
            }
            else if (type == AUDIOSTREAM_CALLBACK_MODE.AUDIOSTREAM_REMOTE_PER_CHANNEL)
            {
            }
            return 0;
        }

        public int onVideoRawCallback(IntPtr callbackObject, int sessionId, int callbackType, int width, int height, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 6)] byte[] data, int dataLength)
        {
            VIDEOSTREAM_CALLBACK_MODE type = (VIDEOSTREAM_CALLBACK_MODE)callbackType;

            if (type == VIDEOSTREAM_CALLBACK_MODE.VIDEOSTREAM_LOCAL)
            {
                // Will be displayed on local 
            }
            else if (type == VIDEOSTREAM_CALLBACK_MODE.VIDEOSTREAM_REMOTE)
            {
                // Played via remote party
            }
            return 0;
        }

        public int onVideoDecoderCallback(IntPtr callbackObject, int sessionId, int width, int height, int framerate, int bitrate)
        {
            return 0;
        }
    }
}
