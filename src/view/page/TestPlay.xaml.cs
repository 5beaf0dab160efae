/*
 * Dialog that previews one audio entry. The constructor fills the name, channel and length labels.
 * The play handler loads the sound either from embedded resources or from the project's audio
 * folders and plays it through NAudio's WaveOut. While the sound plays, that handler polls the
 * device every 10 ms and alternates two playing icons, then restores the stopped icon and buttons
 * when playback ends. The stop, close and window-closed handlers stop the shared wout field, and
 * the polling loop notices the change and does the cleanup.
 */
using DTDR_Next.model;
using DTDR_Next.Properties;
using DTDR_Next.vm;
using JKPILOG;
using Microsoft.VisualBasic.FileIO;
using NAudio.Wave;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Path = System.IO.Path;

namespace DTDR_Next.view.page
{
    /// <summary>
    /// TestPlay.xaml の相互作用ロジック
    /// </summary>
    public partial class TestPlay
    {
        private readonly AudioFileList _item;
        private readonly int _type;
        private readonly int _kind;
        /// <summary>
        /// Device for the current playback, shared with the stop and close handlers; null before
        /// the first play and after a play has finished.
        /// </summary>
        private WaveOut? wout;

        /// <summary>
        /// type picks the source (0 an embedded resource, 1 the internal user folder, any other
        /// value the sd user folder), and kind picks the subfolder (0 chime, 1 announce, any other
        /// value bgm).
        /// </summary>
        internal TestPlay(AudioFileList audioFileList, int type, int kind)
        {
            InitializeComponent();

            _item = audioFileList;
            _type = type;
            _kind = kind;
            // The labels are filled only when the entry has a name; otherwise all three are
            // cleared. For example, minute 3 and second 5 show as 03分05秒.
            if (_item.Name  != null)
            {
                SelectName.Text = _item.Name;
                SelectCh.Text = _item.Channel;
                SelectTime.Text = _item.minute.ToString("00") + "分" + _item.second.ToString("00") + "秒";
            }
            else
            {
                SelectName.Text = "";
                SelectCh.Text = "";
                SelectTime.Text = "";
            }
        }

        /// <summary>
        ///  close Button
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            if (wout != null)
            {
                if (wout.PlaybackState == PlaybackState.Playing)
                {
                    wout.Stop();
                }
            }

            Close();
        }

        private async void PlayBtn_Click(object sender, RoutedEventArgs e)
        {
            // These are declared outside the try so that finally can dispose whichever ones were
            // created, including after an exception or an early return.
            UnmanagedMemoryStream? s = null;
            MemoryStream? s2 = null;
            WaveStream? pcm = null;
            AudioFileReader? reader = null;

            try
            {
                // Assigned to the field first so the stop and close handlers can reach the device
                // for this play.
                wout = new WaveOut();
                if (_item == null) return;
                if (_item.FileName == null) return;

                if(_type == 0)
                {
                    string? pcmPath = _item.FileName;
                    // The resource lookup uses the bare file name, e.g. a FileName of chime01.wav
                    // looks up the resource named chime01.
                    pcmPath = Path.GetFileNameWithoutExtension(pcmPath);
                    s = DTDR_Next.Properties.Resources.ResourceManager.GetStream(pcmPath!, DTDR_Next.Properties.Resources.Culture);

                    if (s == null) return;
                    // The whole resource is copied into a byte array so its stream can be closed
                    // before playback; the copy backs the MemoryStream that WaveFileReader parses.
                    var buffer = new byte[s.Length];
                    _ = s.Read(buffer, 0, buffer.Length);
                    s.Close();

                    //Pcm形式でデータを変更
                    s2 = new MemoryStream(buffer);

                    // WaveStreamインスタンスを得る
                    pcm = new WaveFileReader(s2);
                    wout.Init(pcm);
                }
                else
                {
                    string? pcmPath;
                    if(_type == 1)
                    {
                        if (_kind == 0)
                        {
                        	pcmPath = MainViewModel.Instance.prjPath + @"\audio\user\internal\chime\" + _item.FileName;
                        }
                        else if (_kind == 1)
                        {
                        	pcmPath = MainViewModel.Instance.prjPath + @"\audio\user\internal\announce\" + _item.FileName;
                        }
                        else
                        {
                            pcmPath = MainViewModel.Instance.prjPath + @"\audio\user\internal\bgm\" + _item.FileName;
                        }
                    }
                    else
                    {
                        if (_kind == 0)
                        {
                            pcmPath = MainViewModel.Instance.prjPath + @"\audio\user\sd\chime\" + _item.FileName;
                        }
                        else if (_kind == 1)
                        {
                            pcmPath = MainViewModel.Instance.prjPath + @"\audio\user\sd\announce\" + _item.FileName;
                        }
                        else
                        {
                            pcmPath = MainViewModel.Instance.prjPath + @"\audio\user\sd\bgm\" + _item.FileName;
                        }
                    }
                    pcmPath = ConvertToTempPathIfNeed(pcmPath);
                    // The comparison is case-sensitive, so only a lowercase .wav extension goes
                    // through AudioFileReader; any other file is read whole and parsed as WAV
                    // data.
                    if (Path.GetExtension(pcmPath) == ".wav")
                    {
                        reader = new AudioFileReader(pcmPath);
                        wout.Init(reader);
                    }
                    else
                    {
                        byte[] buffer;
                        using (FileStream fs = new FileStream(pcmPath, FileMode.Open, FileAccess.Read))
                        {
                            buffer = new byte[fs.Length];
                            _ = fs.Read(buffer, 0, buffer.Length);
                        }
                        // The first four bytes are overwritten with RIFF so WaveFileReader accepts
                        // the data as a WAV container; the bytes after them are parsed as a normal
                        // WAV header.
                        buffer[0] = (byte)'R';
                        buffer[1] = (byte)'I';
                        buffer[2] = (byte)'F';
                        buffer[3] = (byte)'F';

                        //wavデータに変換する
                        s2 = new MemoryStream(buffer);

                        // WaveStreamインスタンスを得る
                        pcm = new WaveFileReader(s2);

                        wout.Init(pcm);
                    }
                }

                wout.Play();
                SwitchIcons(1);
                StopBtn.Visibility = Visibility.Visible;
                PlayBtn.Visibility = Visibility.Hidden;

                // Each pass awaits 10 ms, which keeps the UI responsive. The second playing icon
                // appears after about 100 passes (1 s), and the first returns at 200 passes (2 s),
                // when the counter restarts.
                int cnt = 0;
                while (wout.PlaybackState == PlaybackState.Playing)
                {
                    cnt++;
                    if (cnt == 100)
                    {
                        SwitchIcons(2);
                    }
                    else if (cnt == 200)
                    {
                        cnt = 0;
                        SwitchIcons(1);
                    }
                    await Task.Delay(10);
                }

                // Reached once the device is no longer Playing, whether the sound finished or a
                // stop handler stopped it. Disposing the device and clearing the field makes the
                // later stop and close checks skip it.
                SwitchIcons(0);
                wout.Dispose();
                wout = null;

                StopBtn.Visibility = Visibility.Hidden;
                PlayBtn.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                // The message is logged at Error and the stack trace at Debug, and the exception
                // is not rethrown.
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.Error, ex.Message);
                MainViewModel.Instance.JkpiLog.OutputLog(LogLevel.Debug, ex.StackTrace);
            }
            finally
            {
                // The resource stream s needs no disposal here because it was closed right after
                // its bytes were copied.
                s2?.Dispose();
                pcm?.Dispose();
                reader?.Dispose();
            }
        }

        private string ConvertToTempPathIfNeed(string? path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException(nameof(path));
            }

            // check existing
            if (System.IO.File.Exists(path))
            {
                return path;
            }

            // put temp in replacement
            return path.Replace("\\audio\\user\\", "\\temp\\audio\\user\\");
        }

        /// <summary>
        /// State 0 shows the stopped icon and text; states 1 and 2 each show one of the two playing
        /// icons alone. Any other value changes nothing.
        /// </summary>
        private void SwitchIcons(int state)
        {
            switch (state)
            {
                case 0:
                    {
                        PlayingIcon1.Visibility = Visibility.Collapsed;
                        PlayingIcon2.Visibility = Visibility.Collapsed;
                        StoppingIcon.Visibility = Visibility.Visible;
                        StoppingText.Visibility = Visibility.Visible;
                        break;
                    }
                case 1:
                    {
                        PlayingIcon1.Visibility = Visibility.Visible;
                        PlayingIcon2.Visibility = Visibility.Collapsed;
                        StoppingIcon.Visibility = Visibility.Collapsed;
                        StoppingText.Visibility = Visibility.Collapsed;
                        break;
                    }
                case 2:
                    {
                        PlayingIcon1.Visibility = Visibility.Collapsed;
                        PlayingIcon2.Visibility = Visibility.Visible;
                        StoppingIcon.Visibility = Visibility.Collapsed;
                        StoppingText.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
        }

        /// <summary>
        /// While playing, it only stops and returns, leaving the play loop to exit and restore the
        /// buttons. Otherwise it swaps the buttons back itself.
        /// </summary>
        private async void StopBtn_Click(object sender, RoutedEventArgs e)
        {
            if (wout != null)
            {
                if (wout.PlaybackState == PlaybackState.Playing)
                {
                    wout.Stop();
                    return;
                }
            }

            StopBtn.Visibility = Visibility.Hidden;
            PlayBtn.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stopping here ends the play loop when the window closes; disposing the device is left to
        /// that loop.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (wout != null)
            {
                if (wout.PlaybackState == PlaybackState.Playing)
                {
                    wout.Stop();
                }
            }
        }
    }
}
