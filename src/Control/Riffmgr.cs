/*
 * Exposes a native WAV-processing library to managed code through P/Invoke. Each public static
 * method is a thin guard around a private extern declaration bound to an entry point in
 * riffmgr64.dll. In a 64-bit process the guard calls the native function and passes its integer
 * result back unchanged; otherwise it returns -1 without calling it. Apart from GetWAVPlayTime and
 * GetRiffInfo, every operation takes an input path and an output path. No state is kept, so the
 * calls are independent and may come in any order.
 */
using System;
using System.Runtime.InteropServices;

namespace DTDR_Next.Control
{
    /// <summary>
    /// Has no fields and only static members, and the private externs below can be reached only
    /// through the guarded wrappers in the second region.
    /// </summary>
    public class Riffmgr
    {
        #region "RIFF ライブラリアクセス関数(64bit)"
        // WAVファイルを ADPCMファイルに圧縮保存
        [DllImport("riffmgr64.dll", EntryPoint = "EncodeWAV")] private static extern int EncodeWAV64(string infilename, string outFilename);	// 圧縮処理

        // WAVファイルの再生時間
        [DllImport("riffmgr64.dll", EntryPoint = "GetWAVPlayTime")] private static extern int GetWAVPlayTime64(string infilename);				// 再生時間の取得

        // RIFF情報の取得
        [DllImport("riffmgr64.dll", EntryPoint = "GetRiffInfo")] private static extern int GetRiffInfo64(		// WAVの情報の解析
                    string filename,
                    ref uint bitRate, 			/* bits/sec = SamplFreq * Channel * BitsPerSample */
                    ref uint blockSize,			/* サンプルデータブロックサイズ(byte)	*/
                    ref uint chNum,				/* チャネル数	*/
                    ref uint datSize,			/* DATAサイズ(byte)	*/
                    ref uint dataStart,			/* DATAデータ開始ポインタ(byte)	*/
                    ref uint fileSize,			/* ファイルデータサイズ	*/
                    ref uint format,			/* データフォーマット(1=PCM 0x11=ADPCM)	*/
                    ref uint sampleBits,		/* サンプルビット長	*/
                    ref uint sampleFreq);		/* サンプリング周波数	*/

        // 無音部分のカットの設定
        [DllImport("riffmgr64.dll", EntryPoint = "CutBlankPart")] private static extern int CutBlankPart64(string inFile, string outFile, int cutLevel);

        // 音量アップ
        [DllImport("riffmgr64.dll", EntryPoint = "SetAmplitude")] private static extern int SetAmplitude64(string inFile, string outFile, int level);

        // ゲートコントローラ
        [DllImport("riffmgr64.dll", EntryPoint = "SetNoiseGate")] private static extern int SetNoiseGate64(string inFile, string outFile, int cutLevel);

        // ダイナミックレンジコントローラ
        [DllImport("riffmgr64.dll", EntryPoint = "SetDRange")] private static extern int SetDRange64(string inFile, string outFile, int level);

        // DSP フィルタ
        [DllImport("riffmgr64.dll", EntryPoint = "SetLowPassFilter")] private static extern int SetLowPassFilter64(string inFile, string outFile, int cutoffFs);		//	ローパスフィルタ

        /// <summary>
        /// As with the low-pass entry above, the cutoff goes to the library as a plain int, and
        /// nothing on the managed side checks its unit or range.
        /// </summary>
        [DllImport("riffmgr64.dll", EntryPoint = "SetHighPassFilter")] private static extern int SetHighPassFilter64(string inFile, string outFile, int cutoffFs);		//	ハイパスフィルタ

        // 8bitマイクロ法の圧縮／解凍
        [DllImport("riffmgr64.dll", EntryPoint = "MicrolawFileEncode")] private static extern int MicrolawFileEncode64(string inFile, string outFile);
        /// <summary>
        /// Both µ-law entries take just two path strings; a DllImport without a CharSet marshals
        /// them with the default ANSI conversion.
        /// </summary>
        [DllImport("riffmgr64.dll", EntryPoint = "MicrolawFileDecode")] private static extern int MicrolawFileDecode64(string inFile, string outFile);

        // ダウンサンプリング/オーバーサンプリング
        [DllImport("riffmgr64.dll", EntryPoint = "DownSample")] private static extern int DownSample64(string inFile, string outFile);		//	ダウサンプリング
        /// <summary>
        /// Neither resampling entry takes a rate argument, so the target rate cannot be chosen from
        /// the managed side.
        /// </summary>
        [DllImport("riffmgr64.dll", EntryPoint = "UpSample")] private static extern int UpSample64(string inFile, string outFile);		//	オーバーサンプリング

        // ステレオ → モノラル変換
        [DllImport("riffmgr64.dll", EntryPoint = "Stereo2Mono")] private static extern int Stereo2Mono64(string inFile, string outFile);	// ステレオ → モノラル変換
        #endregion
        #region "RIFF ライブラリアクセス関数ユーザ定義(64bitのみ)"
        // WAVファイルを ADPCMファイルに圧縮保存
        public static int EncodeWAV(string infilename, string outFilename)  // 圧縮処理
        {
            // Both branches assign this value, so a single return serves both cases.
            int buf;
            // The check must come before the call because extern methods are bound lazily on first
            // use. A 32-bit process cannot load the 64-bit DLL, and skipping the call keeps that
            // load failure (BadImageFormatException) from being thrown.
            if (Environment.Is64BitProcess == true)
            {
                buf = EncodeWAV64(infilename, outFilename);
            }
            else
            {
                // -1 marks the unsupported 32-bit case, and the wrapper itself does nothing with
                // the files named in the arguments.
                buf = -1;
            }
            return buf;
        }

        // WAVファイルの再生時間
        public static int GetWAVPlayTime(string infilename)              // 再生時間の取得
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = GetWAVPlayTime64(infilename);
            }
            else
            {
                // On this path -1 means no play time is available, so a caller should test for it
                // before using the result as a duration.
                buf = -1;
            }
            return buf;
        }

        // RIFF情報の取得
        public static int GetRiffInfo(			// WAVの情報の解析
                    string filename,
                    ref uint bitRate, 			/* bits/sec = SamplFreq * Channel * BitsPerSample */
                    ref uint blockSize,			/* サンプルデータブロックサイズ(byte)	*/
                    ref uint chNum,				/* チャネル数	*/
                    ref uint datSize,			/* DATAサイズ(byte)	*/
                    ref uint dataStart,			/* DATAデータ開始ポインタ(byte)	*/
                    ref uint fileSize,			/* ファイルデータサイズ	*/
                    ref uint format,			/* データフォーマット(1=PCM 0x11=ADPCM)	*/
                    ref uint sampleBits,		/* サンプルビット長	*/
                    ref uint sampleFreq)            /* サンプリング周波数	*/
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                // Every argument is passed by ref, so the caller must supply initialized
                // variables. The bit-rate rule in the parameter comments gives 44100 * 2 * 16 =
                // 1,411,200 bits/sec for 44100 Hz stereo 16-bit data.
                buf = GetRiffInfo64(filename, ref bitRate, ref blockSize, ref chNum, ref datSize,
                            ref dataStart, ref fileSize, ref format, ref sampleBits, ref sampleFreq);
            }
            else
            {
                // No native call is made here, so every ref argument keeps the value the caller
                // passed in, and no format or size field is filled in.
                buf = -1;
            }
            return buf;
        }

        // 無音部分のカットの設定
        public static int CutBlankPart(string inFile, string outFile, int cutLevel)
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = CutBlankPart64(inFile, outFile, cutLevel);
            }
            else
            {
                // This is the same fallback as in the other wrappers: the output path is never
                // used on this branch.
                buf = -1;
            }
            return buf;
        }

        // 音量アップ
        public static int SetAmplitude(string inFile, string outFile, int level)
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                // The level is forwarded unchanged, with no range check on the managed side.
                buf = SetAmplitude64(inFile, outFile, level);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        // ゲートコントローラ
        public static int SetNoiseGate(string inFile, string outFile, int cutLevel)
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = SetNoiseGate64(inFile, outFile, cutLevel);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        // ダイナミックレンジコントローラ
        public static int SetDRange(string inFile, string outFile, int level)
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = SetDRange64(inFile, outFile, level);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        // ローパスフィルタ
        public static int SetLowPassFilter(string inFile, string outFile, int cutoffFs)
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = SetLowPassFilter64(inFile, outFile, cutoffFs);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        // ハイパスフィルタ
        public static int SetHighPassFilter(string inFile, string outFile, int cutoffFs)
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = SetHighPassFilter64(inFile, outFile, cutoffFs);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        // 8bitマイクロ法の圧縮／解凍
        public static int MicrolawFileEncode(string inFile, string outFile)
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                // Encode and decode are separate entries, so a round trip passes the output path
                // of one as the input path of the other.
                buf = MicrolawFileEncode64(inFile, outFile);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        public static int MicrolawFileDecode(string inFile, string outFile)
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = MicrolawFileDecode64(inFile, outFile);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        // ダウンサンプリング/オーバーサンプリング
        public static int DownSample(string inFile, string outFile)		//	ダウサンプリング
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = DownSample64(inFile, outFile);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        public static int UpSample(string inFile, string outFile)		//	オーバーサンプリング
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                buf = UpSample64(inFile, outFile);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }

        // ステレオ → モノラル変換
        public static int Stereo2Mono(string inFile, string outFile)	// ステレオ → モノラル変換
        {
            int buf;
            if (Environment.Is64BitProcess == true)
            {
                // This wrapper follows the same pattern. A 32-bit host gets -1 from every public
                // method in this class, so checking Environment.Is64BitProcess once up front tells
                // a caller whether any of them can run.
                buf = Stereo2Mono64(inFile, outFile);
            }
            else
            {
                buf = -1;
            }
            return buf;
        }
        #endregion
    }
}
