/*
 * Adds an inspector context-menu command that logs the AES-encrypted and encoded form of a fixed
 * request string through CmdRequestData.
 */
using UnityEngine;

/// <summary>
/// 暂时只写了：
/// 1. Encrypt Aes
/// </summary>
public class TestEditorTools : MonoBehaviour
{
    [ContextMenu("PrintPauth")]
    private void PrintPauth()
    {
        Debug.LogError(CmdRequestData.AESEncryptAndEncode("USER_ID|DEVICE_ID_PLACEHOLDER|mobile|new_user|TIMESTAMP|SIGNATURE_PLACEHOLDER"));
    }
}
