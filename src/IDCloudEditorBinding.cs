using System.IO;
using UnityEngine;

/// <summary>
/// The editor's cloud: the JSON is kept in a file under Application.persistentDataPath, and each
/// call answers at once through the events.
/// </summary>
public class IDCloudEditorBinding
{
    public delegate void SendingToCloudSuccessHandler();
    public delegate void LoadingFromCloudSuccessHandler(string strJSon);
    public delegate void CloudFailedHandler(string strError);

    public static event SendingToCloudSuccessHandler EventSendingToCloudSuccess;
    public static event CloudFailedHandler EventSendingToCloudFailed;
    public static event LoadingFromCloudSuccessHandler EventLoadingFromCloudSuccess;
    public static event CloudFailedHandler EventLoadingFromCloudFailed;

    private static string CloudFilePath { get { return Path.Combine(Application.persistentDataPath, "CloudData.json"); } }

    public static void SendToCloud(string strJSon)
    {
        try
        {
            File.WriteAllText(CloudFilePath, strJSon);
        }
        catch (IOException cException)
        {
            if (EventSendingToCloudFailed != null)
            {
                EventSendingToCloudFailed(cException.Message);
            }

            return;
        }

        if (EventSendingToCloudSuccess != null)
        {
            EventSendingToCloudSuccess();
        }
    }

    /// <summary>
    /// Answers with the file's text, or an empty one when nothing was sent yet.
    /// </summary>
    public static void LoadFromCloud()
    {
        string strJSon = string.Empty;
        string strPath = CloudFilePath;

        try
        {
            if (File.Exists(strPath) == true)
            {
                strJSon = File.ReadAllText(strPath);
            }
        }
        catch (IOException cException)
        {
            if (EventLoadingFromCloudFailed != null)
            {
                EventLoadingFromCloudFailed(cException.Message);
            }

            return;
        }

        if (EventLoadingFromCloudSuccess != null)
        {
            EventLoadingFromCloudSuccess(strJSon);
        }
    }
}
