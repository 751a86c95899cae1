// Stand-in for the MailChimp client MailChimpCore: Subscribe keeps the addresses of each list in the
// file mailchimp.txt of the data folder and answers with the service's XML: code 214 for an address
// already on the list, 502 for a malformed one.
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

public class MailChimpCore
{
    private static readonly MailChimpCore instance = new MailChimpCore();
    private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public string apiKey;
    public string listId;
    public string dataCenter;
    public string groupValue;
    public string groupingsName;
    public bool isErrored;

    public static MailChimpCore Instance()
    {
        return instance;
    }

    public void Subscribe(string firstName, string lastName, string email, Action<XmlDocument> callback)
    {
        string list = listId ?? "";
        string path = Path.Combine(Application.dataFolder, "mailchimp.txt");
        // One line per subscription: list, address, first name, last name, separated by tabs.
        var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new System.Collections.Generic.List<string>();
        string response;
        if (string.IsNullOrWhiteSpace(email) || !emailPattern.IsMatch(email.Trim()))
        {
            response = Error(502, "Invalid_Email", "Invalid Email Address: " + email);
        }
        else if (lines.Select(l => l.Split('\t')).Any(f => f.Length > 1 && f[0] == list && string.Equals(f[1], email.Trim(), StringComparison.OrdinalIgnoreCase)))
        {
            response = Error(214, "List_AlreadySubscribed", email.Trim() + " is already subscribed to list " + list + ".");
        }
        else
        {
            lines.Add(string.Join("\t", new[] { list, email.Trim(), firstName ?? "", lastName ?? "" }.Select(f => f.Replace('\t', ' ').Replace('\n', ' '))));
            File.WriteAllLines(path, lines);
            isErrored = false;
            response = "<MCAPI type=\"array\"><email type=\"string\">" + SecurityElement.Escape(email.Trim()) + "</email><leid type=\"integer\">"
                + lines.Count + "</leid></MCAPI>";
        }
        var doc = new XmlDocument();
        doc.LoadXml(response);
        callback?.Invoke(doc);
    }

    private string Error(int code, string name, string message)
    {
        isErrored = true;
        return "<MCAPI type=\"array\"><status type=\"string\">error</status><code type=\"integer\">" + code + "</code><name type=\"string\">"
            + name + "</name><error type=\"string\">" + SecurityElement.Escape(message) + "</error></MCAPI>";
    }
}
