/*
 * Keeps a string key/value store for cloud saves and syncs it with a Google Play Games snapshot
 * named "CloudData" through static methods and flags. Callers write values with the Set…ForCloud
 * methods and call Save, which serializes the dictionary to JSON, encodes it as UTF-16 bytes and
 * uploads it only when its CRC differs from the last confirmed one. Load requests the snapshot,
 * and its success event stores the decoded text, which a caller later turns into a dictionary once
 * with ConsumeCloudData. The sending and loading flags keep uploads and downloads from
 * overlapping, and each completion or failure event clears its own flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Prime31;
using IDUtils;

public class IDCloudWrapperAndroid
{
    #region Private Member
    /// <summary>
    /// Save and Load both refuse to start while either flag is set, and only the matching event
    /// handler clears it.
    /// </summary>
    private static bool m_bIsSendingData = false;
    private static bool m_bIsLoadingData = false;
    private static bool m_bCloudEnabled = false;
    private static bool m_bCloudAvailable = false;
    private static Dictionary<string, string> m_vDataForCloud = new Dictionary<string, string>();
    private static string m_strDataFromCloud = string.Empty;
    /// <summary>
    /// CRC of the data the cloud is known to hold, set by a successful save or the first successful
    /// load; null until then.
    /// </summary>
    private static byte[] m_tCurrentCRC = null;
    /// <summary>
    /// CRC of the upload in progress; it becomes the current CRC only when the save succeeds, so
    /// after a failed upload the next Save compares against the old value and can send again.
    /// </summary>
    private static byte[] m_tSendingDataCRC = null;           
    #endregion
                
    #region Initialize Functions
    /// <summary>
    /// Initializes a new instance of the <see cref="IDCloudWrapperAndroid"/> class.
    /// </summary>
    static IDCloudWrapperAndroid()
    {        
        // The enabled choice persists under the PlayerPrefs key iCloudEnabled and is read once,
        // when the class is first used.
        m_bCloudEnabled = (PlayerPrefs.GetInt("iCloudEnabled", 0) == 1);

        GPGManager.saveSnapshotSucceededEvent       += EvSendingSnapshotSuccess;
        GPGManager.saveSnapshotFailedEvent          += EvSendingSnapshotFaild;
        GPGManager.loadSnapshotSucceededEvent       += EvLoadingSnapshotSuccess;
        GPGManager.loadSnapshotFailedEvent          += EvLoadingSnapshotFaild;
    }
    #endregion    

    public static bool HasDataForCloud { get { return m_vDataForCloud.Count > 0; } }
    public static bool HasDataFromCloud { get { return !string.IsNullOrEmpty(m_strDataFromCloud); } }

    public static bool CloudEnabled
    {
        get { return m_bCloudEnabled; }
        set
        {
            m_bCloudEnabled = value;
            
            if (value == true)
            {                
                PlayerPrefs.SetInt("iCloudEnabled", 1);
                
                // Enabling starts a download right away; Load still does nothing unless the cloud
                // is available and no request is busy.
                Load();
            }
            else
            {
                PlayerPrefs.SetInt("iCloudEnabled", 0);
            }
        }
    }

    public static bool CloudAvailable
    {
        // Availability also needs an active Play Games sign-in, so setting the flag true is not
        // enough on its own.
        get { return m_bCloudAvailable && PlayGameServices.isSignedIn(); }
        set { m_bCloudAvailable = value; }
    }

    #region Public Functions
    /// <summary>
    /// Initializes the Wrapper.
    /// </summary>
    public static void Init()
    {
    }

    public static void Save()
    {
        if ((CloudEnabled == true) && 
            (CloudAvailable == true) &&
            (m_bIsSendingData == false) && 
            (m_bIsLoadingData == false) &&
            (m_vDataForCloud.Count > 0))
        {
            byte[] tSnapshotData = Encoding.Unicode.GetBytes(Json.encode(m_vDataForCloud));
            m_tSendingDataCRC = UtilFile.GetCRC(tSnapshotData);

            // Skips the upload when the encoded data matches the CRC the cloud already holds.
            if (UtilFile.CompareCRC(m_tSendingDataCRC, m_tCurrentCRC) == false)
            {
                m_bIsSendingData = true;
                PlayGameServices.saveSnapshot("CloudData", true, tSnapshotData, "CloudData", GPGSnapshotConflictPolicy.MOST_RECENTLY_MODIFIED);
            }
        }
    }

    public static void Load()
    {
        if ((CloudEnabled == true) && 
            (CloudAvailable == true) &&
            (m_bIsSendingData == false) && 
            (m_bIsLoadingData == false))
        {           
            m_bIsLoadingData = true;

            // A throw from loadSnapshot is routed to the failure handler so the loading flag is
            // cleared and later loads are not blocked.
            try
            {
                PlayGameServices.loadSnapshot("CloudData");
            }
            catch (Exception cException)
            {
                EvLoadingSnapshotFaild(cException.Message);
            }
        }
    }

    public static bool HasKeyForCloud(string strKey)
    {
        return m_vDataForCloud.ContainsKey(strKey);
    }

    public static void SetIntForCloud(string strKey, int nVal)
    {
        if (m_vDataForCloud.ContainsKey(strKey) == true)
        {            
            m_vDataForCloud[strKey] = nVal.ToString();
        }
        else
        {
            m_vDataForCloud.Add(strKey, nVal.ToString());
        }                
    }

    public static int GetIntForCloud(string strKey, int nDefaultVal = 0)
    {
        if (m_vDataForCloud.ContainsKey(strKey) == true)
        {
            int nResult;

            // A stored value that does not parse as an int returns the default rather than
            // throwing, as does a missing key.
            if (int.TryParse(m_vDataForCloud[strKey], out nResult) == true)
            {
                return nResult;
            }            

            return nDefaultVal;
        }        

        return nDefaultVal;
    }

    public static void SetFloatForCloud(string strKey, float fVal)
    {
        if (m_vDataForCloud.ContainsKey(strKey) == true)
        {            
            m_vDataForCloud[strKey] = fVal.ToString();
        }
        else
        {
            m_vDataForCloud.Add(strKey, fVal.ToString());
        }                
    }

    public static float GetFloatForCloud(string strKey, float fDefaultVal = 0.0f)
    {
        if (m_vDataForCloud.ContainsKey(strKey) == true)
        {
            float fResult;

            if (float.TryParse(m_vDataForCloud[strKey], out fResult) == true)
            {
                return fResult;
            }            

            return fDefaultVal;
        }        

        return fDefaultVal;
    }

    public static void SetStringForCloud(string strKey, string strVal)
    {
        if (m_vDataForCloud.ContainsKey(strKey) == true)
        {            
            m_vDataForCloud[strKey] = strVal;
        }
        else
        {
            m_vDataForCloud.Add(strKey, strVal);
        }                
    }

    public static string GetStringForCloud(string strKey, string strDefaultVal)
    {
        if (m_vDataForCloud.ContainsKey(strKey) == true)
        {
            return m_vDataForCloud[strKey];
        }

        return strDefaultVal;
    }

    public static void RemoveKeyForCloud(string strKey)
    {
        if (m_vDataForCloud.ContainsKey(strKey) == true)
        {            
            m_vDataForCloud.Remove(strKey);
        }
    }

    public static void ConsumeCloudData(out Dictionary<string, object> vData)
    {
        vData = null;

        if (string.IsNullOrEmpty(m_strDataFromCloud) == false)
        {
            try
            {            
                vData = Json.decode<Dictionary<string, object>>(m_strDataFromCloud);
            }
            catch (Exception cException)
            {
                UnityEngine.Debug.LogError("IDCloudWrapperAndroid -> ConsumeCloudData FAILED -> " + cException.Message);                                          
            }
            finally
            {
                // Cleared in finally, so the downloaded text is consumed once whether or not it
                // decodes; bad data yields null and is not kept.
                m_strDataFromCloud = string.Empty;    
            }
        }
    }

    public static void ClearCloud()
    {
        m_vDataForCloud.Clear();
    }

    public static void ClearDownloadedCloudData()
    {
        m_strDataFromCloud  = string.Empty;
        // Clearing the loading flag also makes a late success callback for a pending load be
        // ignored, since that handler checks this flag.
        m_bIsLoadingData    = false;
    }

    public static void PrintKeysForCloud()
    {
        foreach (KeyValuePair<string, string> vElement in m_vDataForCloud)
        {
            UnityEngine.Debug.Log("IDCloudWrapperAndroid -> " + vElement.Key + " = " + vElement.Value);
        }
    }
    #endregion

    #region Events
    private static void EvSendingSnapshotSuccess()
    {
        m_bIsSendingData   = false;
        m_tCurrentCRC       = m_tSendingDataCRC;

        m_tSendingDataCRC   = null;
    }
    
    private static void EvSendingSnapshotFaild(string strError)
    {                
        m_bIsSendingData = false;
    }
    
    private static void EvLoadingSnapshotSuccess(GPGSnapshot cSnapshot)
    {
        // Data is stored only for a load this class started; a snapshot without data still ends
        // the load.
        if ((m_bIsLoadingData == true) && (cSnapshot.hasDataAvailable == true))
        {
            // Seeds the current CRC from the downloaded bytes only when none is known yet, giving
            // Save something to compare against.
            if (m_tCurrentCRC == null)
            {
                m_tCurrentCRC = UtilFile.GetCRC(cSnapshot.snapshotData);
            }

            // Decoded with the same UTF-16 encoding Save uses to build the snapshot bytes.
            m_strDataFromCloud = Encoding.Unicode.GetString(cSnapshot.snapshotData);       
        }
            
        m_bIsLoadingData = false;
    }
    
    private static void EvLoadingSnapshotFaild(string strError)
    {                        
        m_bIsLoadingData = false;
    }
    #endregion
}
