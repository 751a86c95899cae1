// Stand-in for MailChimpCore.
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MailChimpCore
{
    public static MailChimpCore Instance() { throw new NotImplementedException(); }
    public string apiKey;
    public string listId;
    public string dataCenter;
    public string groupValue;
    public string groupingsName;
    public bool isErrored;
    public void Subscribe(string firstName, string lastName, string email, Action<XmlDocument> callback) { }
}

