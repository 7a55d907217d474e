/*
 * Translates the text of the application's open windows into a chosen language and keeps a cache
 * of translations in an XML file under the startup folder's data directory. Load fills the cache
 * from that file and Save rewrites it. Translate looks in the cache first and only asks an online
 * translation service about text that contains Latin letters; it then adds the result to the cache
 * and saves the whole cache. TranslateWind walks the controls of every open form and passes the
 * text of selected control types through Translate. Parse turns a language code into a
 * LanguageCollect value and falls back to ru.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Web;
using System.Net;
using System.Text;

namespace EasyForecast
{
    /// <summary>
    /// One cached translation, made of a language code, a source text and a translated text.
    /// Translate compares incoming text against both texts. The fields default to "ru" and empty
    /// text.
    /// </summary>
    [Serializable]
    public class Translate
    {
        public Translate(string lang, string input, string output)
        {
            this.lang = lang;
            this.input = input;
            this.output = output;
        }
        public Translate() { }
        public string lang = "ru";
        public string input = "";
        public string output = "";
    }
    [Serializable]
    public class Language
    {
        /// <summary>
        /// Display entries, each written as a native name, a semicolon and a space, followed by a
        /// language code.
        /// </summary>
        public List<string> allLang = new List<string>();
        /// <summary>
        /// Cache file location, built from the application's startup folder, so it does not depend
        /// on the current working directory.
        /// </summary>
        string path = Path.Combine(Application.StartupPath, "data", "lang.xml");
        public Language()
        {
            allLang.Add("Azərbaycan; az");
            allLang.Add("Shqiptare; sq");
            allLang.Add("አማርኛ; am");
            allLang.Add("English; en");
            allLang.Add("العربية; ar");
            allLang.Add("հայերեն; hy");
            allLang.Add("Afrikaans; af");
            allLang.Add("Euskal; eu");
            allLang.Add("башҡорт теле; ba");
            allLang.Add("беларускі; be");
            allLang.Add("বেঙ্গল; bn");
            allLang.Add("български; bg");
            allLang.Add("Bosanskih; bs");
            allLang.Add("Cymru; cy");
            allLang.Add("Magyar; hu");
            allLang.Add("Việt nam; vi");
            allLang.Add("Ayisyen(Kreyòl); ht");
            allLang.Add("Galego; gl");
            allLang.Add("Nederlandse; nl");
            allLang.Add("курыкмарий; mrj");
            allLang.Add("ελληνικά; el");
            allLang.Add("ქართული; ka");
            allLang.Add("ગુજરાતી; gu");
            allLang.Add("Dansk; da");
            allLang.Add("עברית; he");
            allLang.Add("ייִדיש; yi");
            allLang.Add("Indonesia; id");
            allLang.Add("Gaeilge; ga");
            allLang.Add("italiano; it");
            allLang.Add("исландский; is");
            allLang.Add("español; es");
            allLang.Add("қазақ; kk");
            allLang.Add("ಕನ್ನಡ; kn");
            allLang.Add("Català; ca");
            allLang.Add("киргизский; ky");
            allLang.Add("中国; zh");
            allLang.Add("한국어; ko");
            allLang.Add("umphothoname; xh");
            allLang.Add("Latin; la");
            allLang.Add("latviešu; lv");
            allLang.Add("lietuvių; lt");
            allLang.Add("Lëtzebuergesch; lb");
            allLang.Add("Malagasy; mg");
            allLang.Add("Melayu; ms");
            allLang.Add("മലയാളം; ml");
            allLang.Add("Malti; mt");
            allLang.Add("Македонски; mk");
            allLang.Add("Māori; mi");
            allLang.Add("मराठी; mr");
            allLang.Add("марий; mhr");
            allLang.Add("Монгол улсын; mn");
            allLang.Add("Deutsch; de");
            allLang.Add("नेपाली; ne");
            allLang.Add("Norsk; no");
            allLang.Add("ਪੰਜਾਬੀ; pa");
            allLang.Add("vishonnan; pap");
            allLang.Add("فارسی; fa");
            allLang.Add("polski; pl");
            allLang.Add("português; pt");
            allLang.Add("română; ro");
            allLang.Add("русский; ru");
            allLang.Add("Cebuano; ceb");
            allLang.Add("руски; sr");
            allLang.Add("සිංහල; si");
            allLang.Add("Slovenskej; sk");
            allLang.Add("Slovenski; sl");
            allLang.Add("Kiswahili; sw");
            allLang.Add("Basa sunda; su");
            allLang.Add("тоҷикӣ; tg");
            allLang.Add("ไทย; th");
            allLang.Add("Tagalog; tl");
            allLang.Add("தமிழ்; ta");
            allLang.Add("татар теле; tt");
            allLang.Add("తెలుగు; te");
            allLang.Add("türkçe; tr");
            allLang.Add("удмуртский; udm");
            allLang.Add("O'zbek; uz");
            allLang.Add("український; uk");
            allLang.Add("اردو; ur");
            allLang.Add("Suomen; fi");
            allLang.Add("français; fr");
            allLang.Add("हिंदी; hi");
            allLang.Add("hrvatski; hr");
            allLang.Add("český; cs");
            allLang.Add("Svenska; sv");
            allLang.Add("Na h-alba; gd");
            allLang.Add("eesti; et");
            allLang.Add("Esperanto; eo");
            allLang.Add("Jawa; jv");
            allLang.Add("日本語; ja");
        }

        /// <summary>
        /// Appends every Translate element of the cache file to the in-memory list, HTML-decoding
        /// its lang, input and output children. Any failure, such as a missing file or an element
        /// that lacks one of those children, is swallowed. Entries read before the failure stay in
        /// the list. Entries are added to whatever is already cached, without clearing it first.
        /// </summary>
        public void Load()
        {

            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(path);

                XmlNodeList nodes = xDoc.GetElementsByTagName("Translate");

                for (int i = 0; i < nodes.Count; i++)
                {
                    translated.Add(new Translate(HttpUtility.HtmlDecode(nodes[i]["lang"].InnerText), HttpUtility.HtmlDecode(nodes[i]["input"].InnerText), HttpUtility.HtmlDecode(nodes[i]["output"].InnerText)));
                }
            }
            catch { }
        }

        /// <summary>
        /// Rewrites the cache file from scratch, since FileMode.Create truncates an existing file.
        /// Each value is HTML-encoded so characters such as &lt; and &amp; do not break the XML,
        /// and Load reverses that with HtmlDecode. Errors are swallowed silently.
        /// </summary>
        public void Save()
        {
            try
            {
                FileStream fStream = new FileStream(path, FileMode.Create, FileAccess.Write);
                if (fStream != null)
                {
                    StreamWriter streamW = new StreamWriter(fStream);
                    streamW.WriteLine("<Translates>");
                    for (int i = 0; i < translated.Count; i++)
                    {
                        streamW.WriteLine("<Translate>");
                        streamW.WriteLine("<lang>" + HttpUtility.HtmlEncode(translated[i].lang) + "</lang>");
                        streamW.WriteLine("<input>" + HttpUtility.HtmlEncode(translated[i].input) + "</input>");
                        streamW.WriteLine("<output>" + HttpUtility.HtmlEncode(translated[i].output) + "</output>");
                        streamW.WriteLine("</Translate>");
                    }
                    streamW.WriteLine("</Translates>");
                    streamW.Flush();
                    fStream.Close();
                }
            }
            catch { }
        }
        /// <summary>
        /// Lowercases the code and returns the LanguageCollect member whose name matches it
        /// exactly; any unknown code, including an empty one, yields ru.
        /// </summary>
        public LanguageCollect Parse(string value)
        {
            value = value.ToLower();
            // The code "is" is a C# keyword and cannot be an enum member name, so it is looked up
            // as is_; Translate strips the underscore again when it builds the request.
            if (value == "is") value = "is_";
            Array acts = Enum.GetValues(typeof(LanguageCollect));
            for (int i = 0; i < acts.Length; i++)
                if (value == acts.GetValue(i).ToString())
                    return (LanguageCollect)acts.GetValue(i);
            return LanguageCollect.ru;
        }
        /// <summary>
        /// In-memory translation cache, filled by Load and Translate and written out by Save.
        /// </summary>
        List<Translate> translated = new List<Translate>();
        string key = "YOUR_TRANSLATE_API_KEY";
        /// <summary>
        /// True when the text contains at least one ASCII letter a to z after lowercasing; empty
        /// text returns false. For example, "RSI" gives true and "12:30" gives false.
        /// </summary>
        public bool inEngText(string inputText)
        {
            bool r = false;
            if (inputText.Length > 0)
            {
                inputText = inputText.ToLower();
                string chars = "qwertyuiopasdfghjklzxcvbnm";
                for (int i = 0; i < inputText.Length; i++)
                    if (chars.IndexOf(inputText[i]) > -1) r = true;
            }
            return r;
        }
        /// <summary>
        /// Returns the text translated into lang. The cache is checked twice: first for an entry
        /// whose source equals the text, then for one whose output already equals it, so text that
        /// was translated earlier is not translated again. Text shorter than three characters or
        /// without Latin letters comes back unchanged even if it is cached; for example, "OK" is
        /// returned as is.
        /// </summary>
        public string Translate(LanguageCollect lang, string InputText)
        {
            string text = "";
            bool isTranslated = false;
            for (int i = 0; i < translated.Count; i++)
                if (translated[i].lang == lang.ToString() && InputText == translated[i].input)
                {
                    text = translated[i].output;
                    isTranslated = true;
                    break;
                }
            for (int i = 0; i < translated.Count; i++)
                if (translated[i].lang == lang.ToString() && InputText == translated[i].output)
                {
                    text = translated[i].output;
                    isTranslated = true;
                    break;
                }

            // Only a cache miss reaches the web service; on a cache hit the cached output is
            // returned at once, without saving.
            if (inEngText(InputText) && InputText.Length > 2)
            {
                if (!isTranslated)
                {
                    try
                    {
                        // The request carries the escaped text, the language code with any
                        // underscore removed, and the API key in its query string. The response is
                        // XML whose first text element holds the translation.
                        string ss = "https://translate.yandex.net/api/v1.5/tr/translate?text=" + Uri.EscapeDataString(InputText) + "&lang=" + lang.ToString().Replace("_", "") + "&key=" + key;

                        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(ss);
                        HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                        using (var streamReader = new StreamReader(httpWebResponse.GetResponseStream(), Encoding.UTF8))
                        {
                            text = streamReader.ReadToEnd();
                        }
                        XmlDocument doc = new XmlDocument();
                        doc.InnerXml = text;
                        text = doc.GetElementsByTagName("text")[0].InnerText;
                        // The text element is URL-decoded before it is cached, and the new entry
                        // is added before Save writes the whole cache out. Any failure in the
                        // request or in parsing returns the original text and caches nothing.
                        text = HttpUtility.UrlDecode(doc.GetElementsByTagName("text")[0].InnerText);
                        translated.Add(new Translate(lang.ToString(), InputText, text));
                    }
                    catch { return InputText; }

                }
                else return text;
            }
            else return InputText;
            // Only reached after a successful online translation, so the file is rewritten once
            // for each new entry.
            Save();
            return text;
        }

        /// <summary>
        /// Does nothing for English. For any other language it translates each open form's caption
        /// and then the text of these controls: labels, link labels, buttons, radio buttons, check
        /// boxes, group boxes, tool strips, menu strips, tool-strip combo box controls and
        /// tool-strip menu items. A failure on one caption or control is swallowed, and the walk
        /// continues.
        /// </summary>
        public void TranslateWind(LanguageCollect lang)
        {
            if (lang != LanguageCollect.en)
            {
                // The open forms are first copied into a separate list, and the loop walks that
                // copy.
                List<Form> frms = new List<Form>();

                foreach (Form frm in Application.OpenForms)
                {
                    frms.Add(frm);
                }
                int i = 0;
                while (i < frms.Count)
                {
                    {
                        try
                        {
                            frms[i].Text = Translate(lang, frms[i].Text);
                        }
                        catch { }

                        List<Control> ctrl = new List<Control>();
                        // RetCtrls is static and shared, so it must be emptied before each form,
                        // or the previous form's controls would be translated again. ctrl ends up
                        // referring to that same shared list.
                        RetCtrls.Clear();//только элементы этой формы
                        ctrl = Parse_Controls(frms[i].Controls);
                        for (int c = 0; c < ctrl.Count; c++)
                        {
                            string type = ctrl[c].GetType().ToString();
                            // Control types are matched by their full runtime type name, compared
                            // in lowercase, so subclasses of these controls have different names
                            // and are skipped. The combo box entry is a nested type given as a
                            // string.
                            if ((type.ToLower() == typeof(System.Windows.Forms.Label).ToString().ToLower()) || (type.ToLower() == typeof(System.Windows.Forms.LinkLabel).ToString().ToLower()) || (type.ToLower() == typeof(System.Windows.Forms.Button).ToString().ToLower()) || (type.ToLower() == typeof(System.Windows.Forms.RadioButton).ToString().ToLower()) || (type.ToLower() == typeof(System.Windows.Forms.ToolStrip).ToString().ToLower()) || type.ToLower() == "System.Windows.Forms.ToolStripComboBox+ToolStripComboBoxControl".ToLower() || type.ToLower() == typeof(System.Windows.Forms.ToolStripMenuItem).ToString().ToLower() || (type.ToLower() == typeof(System.Windows.Forms.MenuStrip).ToString().ToLower()) || (type.ToLower() == typeof(System.Windows.Forms.CheckBox).ToString().ToLower())
                                        || type.ToLower() == typeof(System.Windows.Forms.GroupBox).ToString().ToLower())
                            {
                                try
                                {
                                    ctrl[c].Text = Translate(lang, ctrl[c].Text);
                                }
                                catch { }
                            }
                        }
                    }
                    i++;
                }
            }
        }

        static List<Control> RetCtrls = new List<Control>();

        /// <summary>
        /// Depth-first walk that appends each control and then its children to RetCtrls, so a
        /// parent always comes before its descendants. It returns the shared static list, not a new
        /// one.
        /// </summary>
        static List<Control> Parse_Controls(Control.ControlCollection ctrls)
        {
            foreach (Control ctrl in ctrls)
            {
                RetCtrls.Add(ctrl);
                Parse_Controls(ctrl.Controls);
            }
            return RetCtrls;
        }
    }
}
