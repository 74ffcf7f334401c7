/*
 * Exercises the error page's notify button end to end over HTTP. SetSmtp writes the site's
 * SysSet.xml through SysSetInfo. ErrorPage makes sysRole fail so the browser lands on
 * SysPageError. Notify posts the button and returns only the mail files that appeared. The saved
 * field captures the original SysSet.xml when each test instance is created, and Dispose restores
 * it, or deletes the file if none existed. Subject decodes the received header so it can be
 * compared as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The error page's mail to the administrator (Log.LogtoMail), over HTTP against the running site, its mail
    /// settings in src/SysSet.xml and the mail stand-in (stubs/smtp: aiosmtpd on 127.0.0.1:25, .run/mail/new/).
    /// </summary>
    public class MailTests : IDisposable
    {
        static readonly string SysSet = Path.Combine(Site.Repo, "src", "SysSet.xml");
        static readonly string MailDir = Path.Combine(Site.Repo, ".run", "mail", "new");
        /// <summary>
        /// Read at construction, before any SetSmtp call overwrites the file.
        /// </summary>
        readonly string saved = File.Exists(SysSet) ? File.ReadAllText(SysSet) : null;

        public void Dispose()
        {
            if (saved == null) File.Delete(SysSet); else File.WriteAllText(SysSet, saved);
        }

        /// <summary>The site's mail settings, written by SysSetInfo.SetSysSet as SystemSetting saves them.</summary>
        static void SetSmtp(string smtp)
        {
            // SetSysSet writes under Site.AppDir with a short-lived context. The result is copied
            // over src/SysSet.xml and then removed from AppDir.
            string file = Path.Combine(Site.AppDir, "SysSet.xml");
            Site.Context();
            File.Delete(file);
            SysSetInfo.SetSysSet(new SysSetInfo.SysSet { WebSystemMail = "web@localhost", SystemMail = "ops@localhost", SMTP = smtp });
            HttpContext.Current = null;
            File.Copy(file, SysSet, true);
            File.Delete(file);
        }

        /// <summary>The error page after a failure: sysRole stops at load, where it reads the licence.</summary>
        static Browser ErrorPage()
        {
            Browser browser = Browser.Admin();
            browser.Get("/Sys/sysRole.aspx");
            // The browser must be redirected to the error page, and lblErrPage must name the
            // failing page, which the mail subject repeats.
            Assert.StartsWith("/Sys/SysPageError.aspx", browser.Path);
            Assert.Equal("/Sys/sysRole.aspx", Label(browser.Html, "lblErrPage"));
            return browser;
        }

        static string[] Notify(Browser browser)
        {
            // Files present before the post are excluded, so an empty result means nothing was
            // delivered.
            string[] before = Directory.GetFiles(MailDir);
            browser.Post(new Dictionary<string, string> { { "Button1", "通知系統管理員" } });
            return Directory.GetFiles(MailDir).Except(before).ToArray();
        }

        static string Label(string html, string id)
        {
            return HttpUtility.HtmlDecode(Regex.Match(html, "<span id=\"" + id + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline).Groups[1].Value);
        }

        /// <summary>The decoded Subject header (RFC 2047 encoded words) of a received message.</summary>
        static string Subject(string mail)
        {
            // Captures the Subject value plus any folded continuation lines, which start with a
            // space or tab.
            string header = Regex.Match(File.ReadAllText(mail), @"^Subject:(.*(\r?\n[ \t].*)*)", RegexOptions.Multiline).Groups[1].Value;
            // Whitespace between adjacent encoded words is removed, as RFC 2047 requires, so they
            // join before decoding.
            header = Regex.Replace(header, @"\?=\s+=\?", "?==?");
            return Regex.Replace(header, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m =>
            {
                string text = m.Groups[3].Value;
                List<byte> bytes = new List<byte>();
                // "B" means base64. Otherwise the Q form applies: "=XX" is a hex byte, '_' is a
                // space, and other characters are taken as they are. The bytes are then decoded
                // with the charset named in the word.
                if (m.Groups[2].Value.ToUpper() == "B") bytes.AddRange(Convert.FromBase64String(text));
                else for (int i = 0; i < text.Length; i++)
                    {
                        if (text[i] == '=') { bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16)); i += 2; }
                        else bytes.Add((byte)(text[i] == '_' ? ' ' : text[i]));
                    }
                return Encoding.GetEncoding(m.Groups[1].Value).GetString(bytes.ToArray());
            }).Trim();
        }

        [Fact]
        public void ErrorPageMailsTheFailingPageToTheAdministrator()
        {
            SetSmtp("127.0.0.1");
            Browser browser = ErrorPage();
            string mail = Assert.Single(Notify(browser));
            Assert.Equal("已通知系統管理員", Label(browser.Html, "lblmsg"));
            Assert.Equal("eAIWeb Error：/Sys/sysRole.aspx", Subject(mail));
            Assert.Contains("X-RcptTo: ops@localhost", File.ReadAllText(mail));
        }

        [Fact]
        public void ErrorPageShowsWhyTheMailFailed()
        {
            SetSmtp("127.0.0.2");  // nothing listens there on port 25
            Browser browser = ErrorPage();
            // On failure no file arrives and the label shows the exception's message.
            Assert.Empty(Notify(browser));
            Assert.Equal("Message could not be sent.", Label(browser.Html, "lblmsg"));  // Mono's SmtpException
        }
    }
}
