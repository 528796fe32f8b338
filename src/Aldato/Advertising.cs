/*
 * Keeps a list of product ads read from the current user's registry and checks a web server for a
 * newer program version. The product-id constructor loads the ad list at once into the shared
 * static arrays. CheckForUpdate copies the update prompt and URL from native strings and hands the
 * server query to a background thread. That thread writes the server's reply back into the
 * registry, so a later InitAdList call sees the new list. It also records the check time that
 * limits queries to one a day.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using Microsoft.Win32;

namespace Aldato
{
	public partial class Advertising : System.ComponentModel.Component
	{
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Unix time in seconds of the last successful server check, read from the registry per
        /// product and updated after each check.
        /// </summary>
        public int m_LastUpdate;
        public int m_prodId;
        public string m_sVersion;
        public string m_UpdateMessage;
        public string m_UpdateURL;

        public Advertising(System.ComponentModel.IContainer container)
		{
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            bool constructed = false;
            try
            {
                container.Add(this);
                InitializeComponent();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
		}

        /// <summary>
        /// Used where the product id and version are known; unlike the container constructor, it
        /// fills the ad arrays at once.
        /// </summary>
        public Advertising(Int32 prodId, string sVer)
        {
            bool constructed = false;
            try
            {
                m_prodId = prodId;
                m_sVersion = sVer;
                InitializeComponent();

                InitAdList();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }
        /// <summary>
        /// These arrays are static; each InitAdList call, and so each new instance, fills them
        /// anew.
        /// </summary>
        public static string[] m_AdText = new string[0];
        public static string[] m_AdLink = new string[0];
        /// <summary>
        /// Set to true when a server request fails with a WebException.
        /// </summary>
        public static bool m_bHttpError = false;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        private void __Dispose()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        public void InitAdList()
        {
            string adList = null, line = null;
            int i;
            string link = null, text = null, productId=null;

            object value = null;

            // Both arrays are reset first, so repeated calls rebuild the list rather than append
            // to it.
            m_AdText = new string[0];
            m_AdLink = new string[0];
            value = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\PrivaRen\", "ad", "");
            if(value!=null)
                adList = (string)value;
            else
                adList = "";

            // The value name carries the product id in decimal, e.g. product 7 reads the value
            // time7, so each product keeps its own last-check time.
            value = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\PrivaRen\",
                "time" + String.Format("{0:D}", m_prodId), 0);
            if (value != null)
                m_LastUpdate = (Int32)value;
            else
                m_LastUpdate = 0;

            // A stored list shorter than 10 characters, a missing one included, is replaced by the
            // built-in list of seven entries.
            if (adList.Length < 10)
            {
                adList = "2,http://www.privaren.example/dvd-converter.html,DVD Converter - rips and converts your DVD video into avi, mpeg files\n";
                adList += "18,http://www.privaren.example/converter.html,Movie Converter - converts and resizes Avi, Mpeg, Mov, etc. video\n";
                adList += "14,http://www.privaren.example/3gp-converter.html,3gp Converter - converts video for you mobile\n";
                adList += "13,http://www.privaren.example/downloader.html,Movie Downloader - searches and downloads video, music, pictures from the site\n";
                adList += "8,http://www.privaren.example/splitter.html,Movie Splitter - helps you to split movie into small video clips\n";
                adList += "12,http://www.privaren.example/photo-gallery.html,Photo Gallery - helps you to create photo and video album\n";
                adList += "19,http://www.privaren.example/video-joiner.html,Movie Joiner - joins several video files into large one";
            }

		    while(adList.Length > 0)
		    {
			    i = adList.IndexOf("\n");
			    // When no newline is found, the remainder is the last entry. An empty line gives an
			    // empty entry, which the comma check below skips.
			    if(i >= 0)
			    {
				    line = adList.Substring(0, i);
				    adList = adList.Substring(i+1);
			    }
			    else
			    {
				    line = adList;
				    adList = "";
			    }
			    i = line.IndexOf(",");
			    // i > 0 requires a non-empty id before the first comma; lines without one are
			    // dropped, and so are lines with no second comma.
			    if(i > 0)
			    {
				    productId = line.Substring(0, i);

                    // The ad for the running product itself is skipped, comparing its id text with
                    // m_prodId written in decimal.
                    if(String.Compare(productId, String.Format("{0:D}", m_prodId))==0)
                        continue;


				    line = line.Substring(i + 1);
				    i = line.IndexOf(",");
				    if(i > 0)
				    {
					    link = "http://a.privaren.example/cgi-bin/c?a=" +
					          productId + "&u=" +
					          line.Substring(0, i);
					    // The text is everything after the second comma, so it may itself contain
					    // commas.
					    text = line.Substring(i + 1);
                        // Each kept entry grows both arrays by one, so m_AdText[k] and m_AdLink[k]
                        // always describe the same ad.
                        Array.Resize(ref m_AdText, m_AdText.Length + 1);
                        Array.Resize(ref m_AdLink, m_AdLink.Length + 1);
                        m_AdText.SetValue(text, m_AdText.Length - 1);
                        m_AdLink.SetValue(link, m_AdLink.Length - 1);
				    }
			    }
		    }
        }
        /// <summary>
        /// Both pointers must lead to null-terminated strings; they are copied into managed strings
        /// before the thread starts, so the caller's buffers need not outlive this call.
        /// </summary>
        public unsafe void CheckForUpdate(char* sMes, char* sURL)
        {
            Thread t = null;

            m_UpdateMessage = new string(sMes);
            m_UpdateURL = new string(sURL);

            t = new Thread(new ThreadStart(this.CheckForUpdateAction));
            // A background thread does not keep the process alive, so a check still running ends
            // with the application.
            t.IsBackground = true;
            t.Start();
        }
        /// <summary>
        /// At most once a day asks the maker's server for the newest version and the ad list,
        /// stores the list and offers the download of a newer version.
        /// </summary>
        public void CheckForUpdateAction()
        {
            Int32 now = (Int32)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string answer = null;

            // With m_LastUpdate still 0 the check always runs; if the last check was 3600 seconds
            // ago it returns, since 86400 seconds must pass.
            if (now - m_LastUpdate < 24 * 60 * 60)
                return;
            try
            {
                // The server address comes from the ServerUrl app setting, and the version is
                // escaped for the query string.
                answer = new WebClient().DownloadString(ConfigurationManager.AppSettings["ServerUrl"] +
                    "u?p=" + String.Format("{0:D}", m_prodId) + "&v=" + Uri.EscapeDataString(m_sVersion));
            }
            catch (WebException)
            {
                m_bHttpError = true;
                return;
            }
            // The first line is the newest version, the others the ad list.
            int i = answer.IndexOf("\n");
            string version = (i >= 0 ? answer.Substring(0, i) : answer).Trim();
            // The ad list is stored without the version line, and the time is recorded only after
            // a reply; a failed request changes neither, so the next call tries again.
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\PrivaRen\", "ad", i >= 0 ? answer.Substring(i + 1) : "");
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\PrivaRen\",
                "time" + String.Format("{0:D}", m_prodId), now, RegistryValueKind.DWord);
            m_LastUpdate = now;

            // An empty or unchanged version shows no prompt; the message box is raised from this
            // background thread.
            if (version.Length > 0 && version != m_sVersion &&
                MessageBox.Show(m_UpdateMessage, "Update", MessageBoxButtons.YesNo) == DialogResult.Yes)
                Process.Start(m_UpdateURL);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    __Dispose();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

    }
}
