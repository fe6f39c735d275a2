/*
 * Exercises the Android and editor cloud wrappers through their static API: typed values by key
 * with defaults, save and load round trips, data handed out once, skipped uploads and bad JSON.
 * The wrappers' state is static and shared between tests. Before every test, the constructor
 * therefore signs in, turns the cloud on and clears both the local and the downloaded data of each
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IDUtils;
using Prime31;
using Xunit;

/// <summary>
/// Both cloud wrappers, signed in at the Play Games stand-in with cloud on, as the game joins them.
/// </summary>
public class CloudTests
{
    /// <summary>
    /// Counts every answer to a Play Games save, failed or not, so a count of 0 shows that no
    /// snapshot save was even tried.
    /// </summary>
    private int m_nSnapshotsSent = 0;

    public CloudTests()
    {
        PlayGameServices.signIn();
        IDCloudWrapperAndroid.CloudAvailable = true;
        IDCloudWrapperAndroid.CloudEnabled = true;
        IDCloudWrapperAndroid.ClearCloud();
        IDCloudWrapperAndroid.ClearDownloadedCloudData();
        IDCloudWrapperEditor.CloudEnabled = true;
        IDCloudWrapperEditor.ClearCloud();
        IDCloudWrapperEditor.ClearDownloadedCloudData();
    }

    private void EvSnapshotSaved()
    {
        m_nSnapshotsSent++;
    }

    private void EvSnapshotFailed(string strError)
    {
        m_nSnapshotsSent++;
    }

    [Fact]
    public void Values_KeptByKeyWithDefaults()
    {
        IDCloudWrapperAndroid.SetIntForCloud("Level", 3);
        IDCloudWrapperAndroid.SetIntForCloud("Level", 4);
        IDCloudWrapperAndroid.SetFloatForCloud("Volume", 0.25f);
        IDCloudWrapperAndroid.SetStringForCloud("Player", "Jelly");
        Assert.Equal(4, IDCloudWrapperAndroid.GetIntForCloud("Level"));
        Assert.Equal(0.25f, IDCloudWrapperAndroid.GetFloatForCloud("Volume"));
        // Player holds a string, so reading it as an int is expected to give the default 9.
        Assert.Equal(9, IDCloudWrapperAndroid.GetIntForCloud("Player", 9));
        IDCloudWrapperAndroid.RemoveKeyForCloud("Player");
        Assert.False(IDCloudWrapperAndroid.HasKeyForCloud("Player"));
        Assert.Equal("none", IDCloudWrapperAndroid.GetStringForCloud("Player", "none"));

        IDCloudWrapperEditor.SetIntForCloud("Level", 5);
        IDCloudWrapperEditor.SetFloatForCloud("Volume", 0.5f);
        IDCloudWrapperEditor.SetStringForCloud("Player", "Editor");
        Assert.Equal(5, IDCloudWrapperEditor.GetIntForCloud("Level"));
        // Player holds a string here too, so the float read is expected to fall back to 1.5.
        Assert.Equal(1.5f, IDCloudWrapperEditor.GetFloatForCloud("Player", 1.5f));
        Assert.Equal("Editor", IDCloudWrapperEditor.GetStringForCloud("Player", "none"));
        IDCloudWrapperEditor.RemoveKeyForCloud("Volume");
        Assert.False(IDCloudWrapperEditor.HasKeyForCloud("Volume"));
    }

    [Fact]
    public void Android_SavesThenLoadsWhenTurnedOn_AndHandsOutOnce()
    {
        IDCloudWrapperAndroid.SetStringForCloud("Android", "RoundTrip");
        IDCloudWrapperAndroid.Save();
        IDCloudWrapperAndroid.ClearDownloadedCloudData();
        // Load is never called; setting CloudEnabled, even to its current value of true, is
        // expected to fetch the saved snapshot so that it is ready to consume.
        IDCloudWrapperAndroid.CloudEnabled = true;

        Dictionary<string, object> vData;
        IDCloudWrapperAndroid.ConsumeCloudData(out vData);
        Assert.Equal("RoundTrip", vData["Android"]);

        // The second consume gives null because the data is handed out only once.
        IDCloudWrapperAndroid.ConsumeCloudData(out vData);
        Assert.Null(vData);
    }

    [Fact]
    public void Android_SendsNothingWhenOffSignedOutEmptyOrUnchanged()
    {
        GPGManager.saveSnapshotSucceededEvent += EvSnapshotSaved;
        GPGManager.saveSnapshotFailedEvent += EvSnapshotFailed;
        // Nothing is set yet, so this save is expected to send nothing; the next two saves are
        // blocked by the cloud being off and then by being signed out.
        IDCloudWrapperAndroid.Save();
        IDCloudWrapperAndroid.SetIntForCloud("Gates", 1);
        IDCloudWrapperAndroid.CloudEnabled = false;
        IDCloudWrapperAndroid.Save();
        IDCloudWrapperAndroid.CloudEnabled = true;
        PlayGameServices.signOut();
        IDCloudWrapperAndroid.Save();
        PlayGameServices.signIn();
        // A signed-out saveSnapshot would still raise the failed event, so 0 shows that it was not
        // called at all.
        Assert.Equal(0, m_nSnapshotsSent);

        IDCloudWrapperAndroid.Save();
        // The data is the same as in the previous save, so the CRC match is expected to skip the
        // upload and leave the count at 1.
        IDCloudWrapperAndroid.Save();
        Assert.Equal(1, m_nSnapshotsSent);

        IDCloudWrapperAndroid.SetIntForCloud("Gates", 2);
        IDCloudWrapperAndroid.Save();
        // The handlers are removed here because the GPGManager events are static and would
        // otherwise call this instance from later tests.
        GPGManager.saveSnapshotSucceededEvent -= EvSnapshotSaved;
        GPGManager.saveSnapshotFailedEvent -= EvSnapshotFailed;
        Assert.Equal(2, m_nSnapshotsSent);
    }

    [Fact]
    public void Editor_SavesOnlyWhenOn_LoadsAndHandsOutOnce()
    {
        Dictionary<string, object> vData;
        IDCloudWrapperEditor.SetStringForCloud("Editor", "RoundTrip");
        IDCloudWrapperEditor.CloudEnabled = false;
        IDCloudWrapperEditor.Save();
        IDCloudWrapperEditor.CloudEnabled = true;
        IDCloudWrapperEditor.Load();
        // Saving while off wrote nothing, so the load is expected to give an empty dictionary
        // rather than null.
        IDCloudWrapperEditor.ConsumeCloudData(out vData);
        Assert.Empty(vData);

        IDCloudWrapperEditor.Save();
        IDCloudWrapperEditor.Load();
        IDCloudWrapperEditor.ConsumeCloudData(out vData);
        Assert.Equal("RoundTrip", vData["Editor"]);

        IDCloudWrapperEditor.ConsumeCloudData(out vData);
        Assert.Null(vData);
    }

    [Fact]
    public void BadJson_GivesNullAndLogsError()
    {
        // Writes invalid JSON directly into the Android snapshot and the editor's cloud file, then
        // loads it through each wrapper.
        PlayGameServices.saveSnapshot("CloudData", true, Encoding.Unicode.GetBytes("{bad"), "CloudData", GPGSnapshotConflictPolicy.MOST_RECENTLY_MODIFIED);
        IDCloudWrapperAndroid.Load();
        IDCloudEditorBinding.SendToCloud("{bad");
        IDCloudWrapperEditor.Load();

        Dictionary<string, object> vAndroid;
        Dictionary<string, object> vEditor;
        TextWriter cError = Console.Error;
        StringWriter cLog = new StringWriter();
        // Error output is redirected to capture the FAILED messages the test expects, and it is
        // restored before any assert can fail.
        Console.SetError(cLog);
        IDCloudWrapperAndroid.ConsumeCloudData(out vAndroid);
        IDCloudWrapperEditor.ConsumeCloudData(out vEditor);
        Console.SetError(cError);

        Assert.Null(vAndroid);
        Assert.Null(vEditor);
        Assert.Contains("IDCloudWrapperAndroid -> ConsumeCloudData FAILED", cLog.ToString());
        Assert.Contains("IDCloudWrapperEditor -> ConsumeCloudData FAILED", cLog.ToString());
        Assert.False(IDCloudWrapperAndroid.HasDataFromCloud || IDCloudWrapperEditor.HasDataFromCloud);
    }

    [Fact]
    public void Clear_AsEachWrapperSays()
    {
        IDCloudWrapperAndroid.SetIntForCloud("Clear", 1);
        IDCloudWrapperAndroid.ClearCloud();
        // Android ClearCloud is expected to drop the values that were set locally.
        Assert.False(IDCloudWrapperAndroid.HasDataForCloud);

        IDCloudWrapperAndroid.SetIntForCloud("Clear", 2);
        IDCloudWrapperAndroid.Save();
        IDCloudWrapperAndroid.Load();
        IDCloudWrapperAndroid.ClearDownloadedCloudData();
        Assert.False(IDCloudWrapperAndroid.HasDataFromCloud);
        // Clearing the downloaded copy is expected to keep the local keys.
        Assert.True(IDCloudWrapperAndroid.HasKeyForCloud("Clear"));

        Dictionary<string, object> vData;
        IDCloudWrapperEditor.SetIntForCloud("Clear", 3);
        IDCloudWrapperEditor.Save();
        IDCloudWrapperEditor.ClearCloud();
        IDCloudWrapperEditor.Load();
        IDCloudWrapperEditor.ConsumeCloudData(out vData);
        // After ClearCloud, the editor load is expected to find nothing, even though Clear was
        // saved just before.
        Assert.Empty(vData);

        IDCloudWrapperEditor.SetIntForCloud("Kept", 4);
        IDCloudWrapperEditor.Load();
        IDCloudWrapperEditor.ClearDownloadedCloudData();
        Assert.False(IDCloudWrapperEditor.HasDataFromCloud);
        Assert.True(IDCloudWrapperEditor.HasKeyForCloud("Kept"));
    }

    [Fact]
    public void PrintKeysForCloud_PrintsEachKeyWithItsValue()
    {
        IDCloudWrapperAndroid.SetIntForCloud("Printed", 5);
        IDCloudWrapperEditor.SetStringForCloud("Shown", "yes");

        TextWriter cOut = Console.Out;
        StringWriter cLog = new StringWriter();
        // Console output is captured, and the test expects each key to be printed as "key =
        // value".
        Console.SetOut(cLog);
        IDCloudWrapperAndroid.PrintKeysForCloud();
        IDCloudWrapperEditor.PrintKeysForCloud();
        Console.SetOut(cOut);

        Assert.Contains("Printed = 5", cLog.ToString());
        Assert.Contains("Shown = yes", cLog.ToString());
    }

    [Fact]
    public void CompareCRC_EqualOnlyWhenBothGivenAndTheSame()
    {
        byte[] tCRC = UtilFile.GetCRC(Encoding.ASCII.GetBytes("123456789"));

        Assert.True(UtilFile.CompareCRC(tCRC, UtilFile.GetCRC(Encoding.ASCII.GetBytes("123456789"))));
        // Inputs that differ by one byte give different CRCs.
        Assert.False(UtilFile.CompareCRC(tCRC, UtilFile.GetCRC(Encoding.ASCII.GetBytes("12345678"))));
        // Two missing CRCs never count as equal, so a missing CRC can't make an upload look
        // unchanged.
        Assert.False(UtilFile.CompareCRC(null, null));
    }
}
