/*
 * Shows a crash dialog the first time the reporter component reports a crash. It attaches the
 * active save file, previews any screenshot attachment, and lets the player add an email and
 * description. Sending runs as a coroutine that waits for the API client, when present, to finish
 * and then quits the game.
 */
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using TMPro;
using BugSplat;
using System;
using System.IO;
using System.Collections;

namespace Landetor
{
public class CrashReporter : MonoBehaviour
{
    [SerializeField] GameObject m_content;
    [SerializeField] GameObject m_sendMessage;
    [SerializeField] BugSplat.Reporter m_crashReporter;
    [SerializeField, EventRef] string m_crashAudio;
    [SerializeField] TMP_InputField m_emailText;
    [SerializeField] TMP_InputField m_descriptionText;
    [SerializeField] RawImage m_screenshotImage;
    [SerializeField] StatData m_stat;
    
    Report mReport;

    void Awake()
    {
        m_content.SetActive(false);
        m_sendMessage.SetActive(false);

        m_emailText.text = GameData.Instance.EmailAddress;

        m_crashReporter.version = Game.Instance.Version;
        // OnCrash is the reporter's callback for each crash report, and the dialog stays hidden
        // until it fires.
        m_crashReporter.Initialize(gameObject, OnCrash);
    }

    void OnCrash(Report report)
    {
        // Only the first report is kept and shown. Later crashes while the dialog is up are
        // ignored.
        if (mReport == null)
        {
            mReport = report;

            m_content.SetActive(true);
            Cursor.visible = true;
            RuntimeManager.PlayOneShot(m_crashAudio, transform.position);
            
            GameData.Instance.IncrementUpgradeValue(Upgrade.crash_count, 1);
            Game.Instance.StatsManager.IncrementStatValue(m_stat, 1);
            // Unity defers the actual destruction to the end of the frame, so the rest of this
            // method still runs.
            Destroy(Game.Instance.gameObject);

            if (GameData.Instance.IsSaveFileLoaded())
            {
                Report.FileData fileData = new Report.FileData();
                fileData.name = Path.GetFileName(GameData.Instance.ActiveSaveData.filename);
                fileData.data = File.ReadAllBytes(GameData.Instance.ActiveSaveData.filename);
                report.files.Add(fileData);
            }

            foreach (Report.FileData attachment in report.files)
            {
                if (attachment.name == "UnityScreenshot.png")
                {
                    // LoadImage resizes the texture to the PNG's own dimensions, so the
                    // screen-size allocation is only a starting size.
                    Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGBA32, false);
                    texture.LoadImage(attachment.data);
                    
                    m_screenshotImage.texture = texture;
                    break;
                }
            }
        }
    }

    public void OnSendClicked()
    {
        m_content.SetActive(false);
        m_sendMessage.SetActive(true);

        mReport.userEmail = m_emailText.text;
        mReport.description = m_descriptionText.text;

        // An empty email field leaves the stored address unchanged.
        if (!string.IsNullOrEmpty(mReport.userEmail))
        {
            GameData.Instance.SetEmailAddress(mReport.userEmail);
        }

        StartCoroutine(SendCoroutine());
    }

    IEnumerator SendCoroutine()
    {
        m_crashReporter.Send(mReport);

        BugSplatApiClient client = gameObject.GetComponent<BugSplatApiClient>();
        // Without an API client component, the coroutine quits in the same frame it sends.
        if (client != null)
        {
            while(!client.Complete)
            {
                yield return null;
            }
        }

        Game.Instance.Quit();
    }
}
}
