/*
 * Offers the same static cloud-storage API as the Android wrapper for use in the editor, passing
 * the JSON text of a string dictionary to and from IDCloudEditorBinding. Save and Load start a
 * request only when the cloud is enabled and neither request flag is set, and the binding's
 * success and failure events clear those flags. There is no CRC check here, so every permitted
 * Save uploads, and enabling the cloud does not start a load by itself. Downloaded text waits in a
 * field until ConsumeCloudData decodes it once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class IDCloudWrapperEditor
{
    #region Private & Protected Members
    private static bool m_bIsSendingData = false;
    private static bool m_bIsLoadingData = false;
    private static bool m_bCloudEnabled = false;
    /// <summary>
    /// Starts true and the setter ignores its value, so availability never blocks Save or Load
    /// here.
    /// </summary>
    private static bool m_bCloudAvailable = true;
    private static Dictionary<string, string> m_vDataForCloud = new Dictionary<string, string>();
    private static string m_strDataFromCloud = string.Empty;
    #endregion

    #region Initialize Functions
    /// <summary>
    /// Initializes a new instance of the <see cref="IDCloudWrapperEditor"/> class.
    /// </summary>
    static IDCloudWrapperEditor()
    {
        // Reads the same iCloudEnabled PlayerPrefs key the Android wrapper uses, so the stored
        // choice is shared.
        m_bCloudEnabled = (PlayerPrefs.GetInt("iCloudEnabled", 0) == 1);
        
        IDCloudEditorBinding.EventSendingToCloudSuccess     += EvSendingToCloudSuccess;
        IDCloudEditorBinding.EventSendingToCloudFailed      += EvSendingToCloudFailed;
        IDCloudEditorBinding.EventLoadingFromCloudSuccess   += EvLoadingFromCloudSuccess;
        IDCloudEditorBinding.EventLoadingFromCloudFailed    += EvLoadingFromCloudFailed;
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
            }
            else
            {
                PlayerPrefs.SetInt("iCloudEnabled", 0);
            }
        }
    }

    public static bool CloudAvailable
    {
        get { return m_bCloudAvailable; }
        set { }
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
            // Set before handing the JSON to the binding, which answers through
            // EvSendingToCloudSuccess or EvSendingToCloudFailed to clear it.
            m_bIsSendingData    = true;

            IDCloudEditorBinding.SendToCloud(Json.encode(m_vDataForCloud));
        }
    }

    public static void Load()
    {
        if ((CloudEnabled == true) && 
            (CloudAvailable == true) &&
            (m_bIsSendingData == false) && 
            (m_bIsLoadingData == false))
        {         
            // Cleared only by the binding's load success or failure event, or by
            // ClearDownloadedCloudData.
            m_bIsLoadingData = true;

            IDCloudEditorBinding.LoadFromCloud();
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

            // Unparseable or missing values fall back to the default.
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
                UnityEngine.Debug.LogError("IDCloudWrapperEditor -> ConsumeCloudData FAILED -> " + cException.Message);                                          
            }
            finally
            {
                // Cleared in finally, so each download is decoded at most once and malformed text
                // is dropped after an error log.
                m_strDataFromCloud = string.Empty;    
            }
        }
    }

    public static void ClearCloud()
    {
        m_vDataForCloud.Clear();

        // Unlike Save, this uploads the now empty dictionary at once without checking enabled,
        // availability or busy flags; the sending flag then blocks Save and Load until the binding
        // answers.
        m_bIsSendingData = true;
        IDCloudEditorBinding.SendToCloud(Json.encode(m_vDataForCloud));
    }

    public static void PrintKeysForCloud()
    {
        foreach (KeyValuePair<string, string> vElement in m_vDataForCloud)
        {
            UnityEngine.Debug.Log("IDCloudWrapperEditor -> " + vElement.Key + " = " + vElement.Value);
        }
    }
    #endregion

    #region Events
    private static void EvSendingToCloudSuccess()
    {
        m_bIsSendingData = false;
    }
    
    private static void EvSendingToCloudFailed(string strError)
    {                
        m_bIsSendingData = false;
    }
    
    private static void EvLoadingFromCloudSuccess(string strJSon)
    {
        // Text is kept only for a load this class started and only when non-empty; the loading
        // flag clears in every case.
        if ((m_bIsLoadingData == true) && (string.IsNullOrEmpty(strJSon) == false))
        {
            m_strDataFromCloud = strJSon;       
        }
            
        m_bIsLoadingData = false;
    }
    
    private static void EvLoadingFromCloudFailed(string strError)
    {                        
        m_bIsLoadingData = false;
    }

    public static void ClearDownloadedCloudData()
    {
        // Resetting the flag makes a success callback that arrives later be ignored.
        m_bIsLoadingData = false;
        m_strDataFromCloud = string.Empty;
    }
    #endregion
}
