/*
 * Keeps one persistent translation table from an XML text asset and looks strings up by parameter
 * and language. The first instance to wake becomes Instance, loads the XML and survives scene
 * loads; later copies destroy themselves. GetTranslation finds a translationGroup child of the
 * root whose param matches, then a child of that group with an attribute equal to the current
 * language name, falling back to English.
 */
using UnityEngine;
using System.Linq;
using System.Xml;

public class TranslationManager : MonoBehaviour
{
    public bool DebugTranslation;
    public bool ShowErrors;

    public SystemLanguage DebugLanguage = SystemLanguage.Russian;

    public TextAsset XmlFile;

    private SystemLanguage _language;
    private bool _initialized;

    private XmlDocument _translationXml;

    public static TranslationManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            //if not, set instance to this
            Instance = this;
            Initialize();
            //Sets this to not be destroyed when reloading scene
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static bool Initialized
    {
        get { return Instance != null && Instance._initialized; }
    }

    public string GetTranslation(string parameter)
    {

        // Without an XML asset Initialize never sets the flag, so every lookup returns this text
        // rather than throwing.
        if (!_initialized) return "Err:NotInitialized";

        if (_translationXml.DocumentElement != null)
        {
            // Only the first group whose param matches is used; duplicates after it are ignored.
            var groups = (from a in _translationXml.DocumentElement.ChildNodes.Cast<XmlNode>().Where(node => node.Name == "translationGroup").SelectMany( node => node.Attributes.Cast<XmlAttribute>(),(node, attr) => new { node, attr }) where a.attr.Name == "param" && a.attr.Value == parameter select a.node).ToArray();
            if (groups.Length == 0) return "Err:NoTranslationFound";

            // Any attribute is compared with the language name, such as Russian; the first
            // matching child's inner text wins.
            var translations =
                (from a in groups[0].ChildNodes.Cast<XmlNode>().SelectMany( node => node.Attributes.Cast<XmlAttribute>(),(node, attr) => new {node, attr}) where a.attr.Value == _language.ToString() select a.node).ToArray();
            // A missing language falls back to an English entry; if that is missing too, the error
            // text is returned.
            if (translations.Length == 0)
            {
                translations =
                    (from a in groups[0].ChildNodes.Cast<XmlNode>().SelectMany( node => node.Attributes.Cast<XmlAttribute>(),
                        (node, attr) => new {node, attr}) where a.attr.Value == "English" select a.node).ToArray();
            }
            if (translations.Length > 0)
                return translations[0].InnerText;
        }

        return "Err:NoTranslationFound";
    }

    public void Initialize()
    {
        // The language is fixed here, but SetLanguage can change it and later lookups use the new
        // value.
        _language = DebugTranslation ? DebugLanguage : Application.systemLanguage;
        _translationXml = new XmlDocument();
        // A null resolver means no external entity or DTD is fetched while parsing.
        _translationXml.XmlResolver = null;
        if (XmlFile == null) return;

        _translationXml.LoadXml(XmlFile.text);
        _initialized = true;
    }

    public void SetLanguage(SystemLanguage l)
    {
        _language = l;
    }

    public SystemLanguage GetLanguage()
    {
        return _language;
    }
}
