/*
 * Runs the audio view models against real WAV files in a new temp folder per test; the constructor
 * points the shared MainViewModel at that folder with logging off, and Dispose deletes it.
 * Reflection helpers reach private members of EditAudioViewModel to set its paths and refused-hash
 * list and to call FileEditSub directly. Register repeats the page's save flow, so most tests
 * start from a registered file and then check what saving, writing, deleting or downloading leaves
 * on disk and in the lists.
 */
using System.Reflection;
using System.Security.Cryptography;
using DTDR_Next.model;
using DTDR_Next.vm;
using NAudio.Wave;

// The program's view models are shared singletons (MainViewModel.Instance, AudioFileViewModel.Instance ...):
// test classes that set them must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DTDR_Next.Tests;

/// <summary>
/// Audio registration (AudioFileViewModel), the edit chain through the riffmgr64 stand-in, the
/// preset sounds and the ZS600B folder import. Paths are built by the program with "\", which on
/// Linux is one file name inside the test folder.
/// </summary>
public class AudioTests : IDisposable
{
    private readonly string _dir;
    private readonly string _prj;
    private readonly MainViewModel _main;
    private readonly AudioFileViewModel _audio;
    private readonly EditAudioViewModel _edit;

    public AudioTests()
    {
        // A GUID-named folder per test instance keeps files from one test from changing free
        // numbers or file counts in another.
        _dir = Path.Combine(Path.GetTempPath(), "audiotests_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_dir);
        _prj = Path.Combine(_dir, "prj");
        _main = MainViewModel.Instance;
        // With LogLevel None, OutputLog returns before writing anything, and StartLogging is never
        // called, so no log file is opened.
        _main.JkpiLog = new JKPILOG.JKPILogging { Path = _dir, LogLevel = JKPILOG.LogLevel.None };
        _main.prjPath = _prj;
        _audio = new AudioFileViewModel();
        _edit = new EditAudioViewModel();
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    /// <summary>A 16-bit 48 kHz WAV: `silence` seconds of silence, then `tone` seconds of a 440 Hz tone.</summary>
    private string MakeWave(string name, int channels, double silence, double tone, float level = 0.25f)
    {
        string path = Path.Combine(_dir, name);
        using (var w = new WaveFileWriter(path, new WaveFormat(48000, 16, channels)))
        {
            // For silence 0.25 and tone 0.5 this gives start = 12000 and 36000 frames in all; each
            // frame writes its value once per channel, so a stereo file holds 72000 samples.
            int start = (int)(silence * 48000);
            for (int i = 0; i < start + (int)(tone * 48000); i++)
            {
                // The sine starts at phase 0 after the silence, so the first tone sample is 0 and
                // the second about 0.25 × sin(2π·440/48000) ≈ 0.0144.
                float v = i < start ? 0f : level * (float)Math.Sin(2 * Math.PI * 440 * (i - start) / 48000.0);
                for (int c = 0; c < channels; c++)
                {
                    w.WriteSample(v);
                }
            }
        }
        return path;
    }

    private static float[] ReadSamples(string path, out int channels)
    {
        using var r = new WaveFileReader(path);
        channels = r.WaveFormat.Channels;
        var samples = new List<float>();
        float[]? frame;
        // Each frame holds one float per channel and null ends the file, so the result is
        // interleaved and its length is frames × channels.
        while ((frame = r.ReadNextSampleFrame()) != null)
        {
            samples.AddRange(frame);
        }
        return samples.ToArray();
    }

    private void SetEditField(string name, object value)
    {
        typeof(EditAudioViewModel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(_edit, value);
    }

    private int FileEditSub(int select, int value, int init)
    {
        // Any exception thrown inside FileEditSub reaches the test wrapped in a
        // TargetInvocationException.
        return (int)typeof(EditAudioViewModel).GetMethod("FileEditSub", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(_edit, new object[] { select, value, init })!;
    }

    /// <summary>hashCheck refuses these files (the maker's list can't be matched by a made file).</summary>
    private void Refuse(params string[] files)
    {
        // Replaces origHash with the lowercase hex SHA-1 of exactly these files' bytes.
        SetEditField("origHash", files.Select(f => Convert.ToHexString(SHA1.HashData(File.ReadAllBytes(f))).ToLower()).ToArray());
    }

    /// <summary>What the page does after EditAudio's Save: FileSave into the temp folder, then RegistFile.</summary>
    private AudioFileList Register(string wav, int listType, string name)
    {
        SetEditField("TempOldFile", wav);
        _audio.ListType = listType;
        // The number is taken before the save so the temp file name and the registered entry
        // agree; a second file in the same list gets 2, hence the names ending in 002.wav.
        int no = _audio.GetFreeNumber(listType);
        string saved = _edit.FileSaveNoDialog(no, false);
        return _audio.RegistFile(listType, no, name, "モノラル", 0, 1, saved);
    }

    [Fact]
    public async Task RegisteredFilesAreSavedAndReadBack()
    {
        string a = MakeWave("a.wav", 1, 0, 1);
        string b = MakeWave("b.wav", 1, 0, 2);
        Register(a, (int)AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME, "チャイムA");
        Register(b, (int)AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME, "チャイムB");
        Assert.True(_main.ChangeProjFlg);

        await _audio.SaveAudioManagementFile();
        // AudioFilePrjWrite moves saved files out of the temp folder into the project's audio
        // folder, which is why the temp copy must be gone.
        _audio.AudioFilePrjWrite();
        Assert.True(File.Exists(_prj + "\\public\\audio_user_internal.json"));
        Assert.True(File.Exists(_prj + "\\audio\\user\\internal\\chime\\user_int_chm002.wav"));
        Assert.False(File.Exists(_prj + "\\temp\\audio\\user\\internal\\chime\\user_int_chm002.wav"));

        // read back from the files
        _audio.InitAudioManagementFile();
        Assert.Equal(2, _audio.GetFileNum(AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME));
        AudioFileList? second = _audio.GetFileInfo(0, 2, 0, 0);
        Assert.NotNull(second);
        Assert.Equal("チャイムB", second!.Name);
        Assert.Equal("user_int_chm002.wav", second.FileName);
        // size holds the byte count as a string, and it matches the source file's length.
        Assert.Equal(new FileInfo(b).Length.ToString(), second.size);
        // Asking with the last argument 1 finds nothing, since both files went only into the
        // internal chime list.
        Assert.Null(_audio.GetFileInfo(0, 2, 0, 1));

        // a file that hashCheck refuses is not registered
        string c = MakeWave("c.wav", 1, 0, 1);
        Refuse(c);
        // hashCheck gives -1 for a listed file and 0 otherwise; the refused import returns null
        // and leaves every list count as it was.
        Assert.Equal(-1, _edit.hashCheck(c));
        Assert.Equal(0, _edit.hashCheck(b));
        Assert.Null(_edit.ImportAudioWithoutGui(c, 0, 1));
        Assert.Equal(0, _audio.GetFileNum(AudioFileViewModel.LIST_TYPE.SD_CHIME));
        Assert.Equal(2, _audio.GetFileNum(AudioFileViewModel.LIST_TYPE.INTERNAL_CHIME));
    }

    [Fact]
    public void DeletedFileLeavesTheProjectWhenSaved()
    {
        AudioFileList item = Register(MakeWave("a.wav", 1, 0, 1), (int)AudioFileViewModel.LIST_TYPE.SD_BGM, "BGM");
        _audio.AudioFilePrjWrite();
        string file = _prj + "\\audio\\user\\sd\\bgm\\user_sd_bgm001.wav";
        Assert.True(File.Exists(file));

        // DeleteFile changes only the list; the WAV stays until the next AudioFilePrjWrite, after
        // which number 1 is free again.
        _audio.DeleteFile((int)AudioFileViewModel.LIST_TYPE.SD_BGM, item);
        Assert.True(File.Exists(file));
        _audio.AudioFilePrjWrite();
        Assert.False(File.Exists(file));
        Assert.Equal(1, _audio.GetFreeNumber((int)AudioFileViewModel.LIST_TYPE.SD_BGM));
    }

    [Fact]
    public void EditChainChangesTheSamples()
    {
        string src = MakeWave("src.wav", 2, 0.25, 0.5);
        SetEditField("OriginalFilePath", src);
        SetEditField("TempOldFile", src);
        // Each edit step writes this file directly in the system temp folder, outside _dir, so
        // Dispose does not remove it.
        string temp = Path.GetTempPath() + "temp.wav";

        // stereo becomes mono
        Assert.Equal(1, FileEditSub(1, 0, 0));
        float[] mono = ReadSamples(temp, out int channels);
        Assert.Equal(1, channels);
        // 0.75 s at 48000 Hz is 36000 samples, so one channel left means exactly that count,
        // within one.
        Assert.Equal(0.75 * 48000, mono.Length, 1.0);

        // cut blank (level 1): the leading quarter second of silence goes
        Assert.Equal(1, FileEditSub(4, 0, 1));
        float[] cut = ReadSamples(temp, out _);
        // The tone alone is 24000 samples; the range allows the cut to take up to 480 of them, and
        // a first sample above 0.001 shows no silence is left at the start.
        Assert.InRange(cut.Length, 0.49 * 48000, 0.5 * 48000);
        Assert.True(Math.Abs(cut[0]) > 0.001f);

        // gain +6 dB doubles the samples
        Assert.Equal(1, FileEditSub(5, 6, 1));
        float[] gain = ReadSamples(temp, out _);
        Assert.Equal(cut.Length, gain.Length);
        // +6 dB is a factor of 10^(6/20) ≈ 1.995, within 0.05 of 2; the 0.25 peak becomes about
        // 0.5, so nothing clips.
        Assert.Equal(2.0, gain.Max() / cut.Max(), 0.05);
    }

    [Fact]
    public void FailedEditStepKeepsTheFile()
    {
        string src = MakeWave("src.wav", 1, 0, 0.1);
        SetEditField("OriginalFilePath", src);
        SetEditField("TempOldFile", src);
        // A successful first step creates temp.wav, giving bytes to compare after the failing
        // step.
        Assert.Equal(1, FileEditSub(3, 3, 0));
        string temp = Path.GetTempPath() + "temp.wav";
        byte[] before = File.ReadAllBytes(temp);

        // index 99 is outside the low-pass table: cutoff 0, which the library refuses
        Assert.Equal(-1, FileEditSub(2, 99, 1));
        // The failed step must leave temp.wav byte for byte as it was.
        Assert.Equal(before, File.ReadAllBytes(temp));
        // "no edit" passes the earlier result on
        Assert.Equal(-1, FileEditSub(0, 0, -1));
    }

    [Fact]
    public void PresetSoundsComeFromTheResources()
    {
        _audio.LoadPreset();
        Assert.Equal(2, _audio.InternalPresetBgmList.Count);
        AudioFileList? chime = _audio.GetFileInfo(0, 1, 1, 0);
        Assert.NotNull(chime);
        Assert.Equal("モノラル", chime!.Channel);
        using Stream? s = Properties.Resources.ResourceManager.GetStream(Path.GetFileNameWithoutExtension(chime.FileName), Properties.Resources.Culture);
        Assert.NotNull(s);
        Assert.Equal(s!.Length.ToString(), chime.size);
        // preset 1 only counts for the internal memory
        Assert.Null(_audio.GetFileInfo(0, 1, 1, 1));
    }

    [Fact]
    public async Task UnitListsFollowTheDownloadedFiles()
    {
        Register(MakeWave("a.wav", 1, 0, 1), (int)AudioFileViewModel.LIST_TYPE.INTERNAL_ANNOUNCE, "アナウンス");
        string download = _prj + "\\temp\\download";
        await _audio.SaveAudioManagementFile(download);
        // The renames give the two files the names RcvJsonFile is expected to read from the
        // download folder.
        File.Move(download + "\\audio_user_internal.json", download + "\\internal.json");
        File.Move(download + "\\audio_user_sd.json", download + "\\sd.json");

        await _audio.RcvJsonFile();
        // With the last argument true the lookup uses the unit's lists, filled from the received
        // json rather than the project.
        Assert.Equal("アナウンス", _audio.GetFileInfo(1, 1, 0, 0, true)?.Name);
        Assert.Empty(_audio.ExternalSdAnnounceList);

        // no SD card: the stale sd.json is not read again
        _audio.CreateSdList();
        Assert.False(File.Exists(download + "\\sd.json"));

        _audio.NotifyDisconnect("127.0.0.1");
        // After the disconnect the unit lookup is empty, while the project lookup still finds the
        // registered file.
        Assert.Null(_audio.GetFileInfo(1, 1, 0, 0, true));
        Assert.NotNull(_audio.GetFileInfo(1, 1, 0, 0, false));
    }
}
