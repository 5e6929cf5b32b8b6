/*
 * Mirrors Unity's log onto a TextMeshPro label while the component is enabled. HandleLog
 * timestamps each message, colors errors red and warnings yellow with rich-text tags, and keeps
 * only the last maxLines lines. Update then copies the buffered text to the label only when it has
 * changed. ClearLog empties both the buffer and the label.
 */
using UnityEngine;
using TMPro;
using System.Text;

public class UILogger : MonoBehaviour
{
    [Header("UI Elements")]
    public TMP_Text logText;
   
    public int maxLines = 50;

    private StringBuilder logBuilder = new StringBuilder();
    private string pendingText = "";

    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        string timestamp = System.DateTime.Now.ToString("HH:mm:ss");

        if (type == LogType.Error || type == LogType.Exception)
        {
            logBuilder.AppendLine($"<color=red>[{timestamp}] {logString}</color>");
        }
        else if (type == LogType.Warning)
        {
            logBuilder.AppendLine($"<color=yellow>[{timestamp}] {logString}</color>");
        }
        else
        {
            logBuilder.AppendLine($"[{timestamp}] {logString}");
        }

        // Trim log
        string[] lines = logBuilder.ToString().TrimEnd('\r', '\n').Split('\n');
        // When the log grows past the limit, only the newest maxLines lines are rebuilt. For
        // example, with 51 lines and a limit of 50, indices 1 to 50 are kept and the oldest line
        // is dropped.
        if (lines.Length > maxLines)
        {
            logBuilder.Clear();
            for (int i = lines.Length - maxLines; i < lines.Length; i++)
            {
                // Strips any leftover carriage return, because the split above was on '\n' only.
                logBuilder.AppendLine(lines[i].TrimEnd('\r'));
            }
        }

        pendingText = logBuilder.ToString();
    }

    void Update()
    {
        if (logText != null && logText.text != pendingText)
        {
            logText.text = pendingText;
        }
    }

    public void ClearLog()
    {
        logBuilder.Clear();
        pendingText = "";
        if (logText != null)
            logText.text = "";
    }
}
