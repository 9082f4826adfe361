// Stand-in for the CsQuery library, which no package registry here serves. It holds only the
// members that Common.WriteLicenseData calls, and hands the HTML parsing and the CSS selection
// on to AngleSharp.
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

namespace CsQuery
{
    public class CQ
    {
        private readonly IDocument document;

        private CQ(IDocument document)
        {
            this.document = document;
        }

        public static CQ Create(string html)
        {
            return new CQ(new HtmlParser().ParseDocument(html));
        }

        public List<DomObject> this[string selector]
        {
            get { return document.QuerySelectorAll(selector).Select(e => new DomObject(e)).ToList(); }
        }
    }

    public class DomObject
    {
        private readonly IElement element;

        public DomObject(IElement element)
        {
            this.element = element;
        }

        public string InnerText
        {
            get { return element.TextContent; }
        }
    }
}
