// Stand-in for Microsoft Outlook's object model (Outlook 2010): the mailbox file.
// Not Microsoft code. The whole mailbox round-trips through one XML file, e.g.
//   <Mailbox>
//     <Folder Kind="olFolderInbox" Name="Inbox" WebViewOn="false" WebViewURL="">
//       <Item Type="olMailItem">
//         <F n="Subject">Offer</F> <F n="ReceivedTime">2024-05-02T09:30:00</F> ...
//         <UserProperty Name="SyvatoItemId" Type="olNumber">12</UserProperty>
//         <Attachment FileName="offer.pdf" DisplayName="offer.pdf">(base64)</Attachment>
//         <Recurrence><F n="RecurrenceType">olRecursWeekly</F> ...</Recurrence>  (appointments)
//       </Item>
//     </Folder>
//   </Mailbox>
// F names are the item's property names; dates are ISO 8601, enums are their names.
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace Outlook
{
    public partial class Application
    {
        /// <summary>A mailbox read from a file written by Save. Loading raises no events.</summary>
        public static Application Load(string path)
        {
            // Outlook's own Application has no Load or Save method, since Outlook reads and writes
            // its mail stores itself. In this stub the whole mailbox comes from one XML file, and
            // each Folder element fills the default folder of its Kind.
            var app = new Application();
            XElement root = XDocument.Load(path, LoadOptions.PreserveWhitespace).Root;
            foreach (XElement fe in root.Elements("Folder"))
            {
                var kind = (OlDefaultFolders)Enum.Parse(typeof(OlDefaultFolders), (string)fe.Attribute("Kind"));
                MAPIFolder folder = app.session.GetDefaultFolder(kind);
                folder.WebViewOn = (bool?)fe.Attribute("WebViewOn") ?? false;
                folder.WebViewURL = (string)fe.Attribute("WebViewURL") ?? "";
                foreach (XElement ie in fe.Elements("Item"))
                {
                    OutlookItem item = app.NewItem((OlItemType)Enum.Parse(typeof(OlItemType), (string)ie.Attribute("Type")));
                    item.Read(ie);
                    item.Parent = folder;
                    folder.Items.List.Add(item);
                }
            }
            return app;
        }

        public void Save(string path)
        {
            var root = new XElement("Mailbox");
            foreach (MAPIFolder f in session.AllFolders)
            {
                var fe = new XElement("Folder", new XAttribute("Kind", f.Kind), new XAttribute("Name", f.Name),
                    new XAttribute("WebViewOn", f.WebViewOn), new XAttribute("WebViewURL", f.WebViewURL));
                foreach (OutlookItem item in f.Items.List) fe.Add(item.Write());
                root.Add(fe);
            }
            var settings = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize };
            using (XmlWriter w = XmlWriter.Create(path, settings)) root.Save(w);
        }
    }

    public abstract partial class PropertyBag
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static string Format(object v)
        {
            if (v is DateTime d) return d.ToString("o", Inv);
            if (v is double x) return x.ToString("R", Inv);
            if (v is bool b) return b ? "true" : "false";
            return Convert.ToString(v, Inv);
        }

        internal static object Parse(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(DateTime)) return DateTime.Parse(s, Inv, DateTimeStyles.RoundtripKind);
            if (t.IsEnum) return Enum.Parse(t, s);
            return Convert.ChangeType(s, t, Inv);
        }

        internal void WriteFields(XElement e)
        {
            foreach (var kv in Fields) e.Add(new XElement("F", new XAttribute("n", kv.Key), Format(kv.Value)));
        }

        internal void ReadFields(XElement e)
        {
            foreach (XElement f in e.Elements("F"))
            {
                string name = (string)f.Attribute("n");
                var p = GetType().GetProperty(name) ?? throw new FormatException("Unknown field " + name + " of " + GetType().Name);
                Fields[name] = Parse(f.Value, p.PropertyType);
            }
        }
    }

    public abstract partial class OutlookItem
    {
        internal XElement Write()
        {
            var e = new XElement("Item", new XAttribute("Type", ItemType));
            WriteFields(e);
            foreach (UserProperty p in UserProperties.List)
                e.Add(new XElement("UserProperty", new XAttribute("Name", p.Name), new XAttribute("Type", p.Type), Format(p.Value)));
            foreach (Attachment a in Attachments.List)
                e.Add(new XElement("Attachment", new XAttribute("FileName", a.FileName),
                    new XAttribute("DisplayName", a.DisplayName), Convert.ToBase64String(a.Data)));
            WriteMore(e);
            return e;
        }

        internal void Read(XElement e)
        {
            ReadFields(e);
            foreach (XElement pe in e.Elements("UserProperty"))
            {
                var type = (OlUserPropertyType)Enum.Parse(typeof(OlUserPropertyType), (string)pe.Attribute("Type"));
                UserProperties.Add((string)pe.Attribute("Name"), type).Value = Parse(pe.Value, UserProperty.ClrType(type));
            }
            // Real Outlook attachments have no public constructor and no Data property. They are
            // added through Attachments.Add and read back with SaveAsFile. This stub builds each
            // attachment directly and keeps its bytes in memory.
            foreach (XElement ae in e.Elements("Attachment"))
                Attachments.List.Add(new Attachment(Attachments, (string)ae.Attribute("FileName"),
                    (string)ae.Attribute("DisplayName"), Convert.FromBase64String(ae.Value)));
            ReadMore(e);
        }

        internal virtual void WriteMore(XElement e) { }
        internal virtual void ReadMore(XElement e) { }
    }

    public partial class AppointmentItem
    {
        internal override void WriteMore(XElement e)
        {
            if (pattern == null) return;
            var re = new XElement("Recurrence");
            pattern.WriteFields(re);
            e.Add(re);
        }

        internal override void ReadMore(XElement e)
        {
            XElement re = e.Element("Recurrence");
            if (re == null) return;
            pattern = new RecurrencePattern(this);
            pattern.ReadFields(re);
        }
    }
}
