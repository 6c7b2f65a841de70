using System;
using System.Collections.Generic;
using System.Collections;

namespace EndNote
{
    /// <summary>
    /// Creates an XML document from a rapid series of calls.
    /// </summary>
    public class myXMLWriter
    {
        string output;
        /// <summary>
        /// Index 0 is the innermost open element.
        /// </summary>
        ArrayList stack;
        string attrs;

        bool tagStarted;

        /// <summary>
        /// Initialize the object.
        /// </summary>
        public myXMLWriter()
        {
            output = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>";
            attrs = "";
            stack = new ArrayList();
            tagStarted = false;
        }

        /// <summary>
        /// Queue creating an element opening tag
        /// </summary>
        /// <param name="tag"></param>
        public void StartElement(string tag)
        {
            // The opening tag is deferred so that Attribute calls can still add to it; it is
            // written by the next write or close.
            FinishTag();
            stack.Insert(0, tag);
            tagStarted = true;
        }

        /// <summary>
        /// Create an element that holds multilined text represented by mulitple tags.
        /// </summary>
        /// <param name="tag">Tagname to use for each line.</param>
        /// <param name="data">Data to insert for each line.</param>
        public void MultiTag(string tag, string data)
        {
            FinishTag();
            // LF is dropped and the text is split on CR. For example, "A\r\nB" gives
            // <tag>A</tag><tag>B</tag>, and an empty string gives one empty element.
            data = data.Replace("\n", "");

            String[] lines = data.Split('\r');
            foreach (string line in lines)
            {
                StartElement(tag);
                Content(line);
                EndElement();
            }
        }

        /// <summary>
        /// Add an attribute to the next-to-be-closed tag
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void Attribute(string name, string value)
        {
            attrs += " " + name + "=\"" + Utils.Encode(value) + "\"";
        }

        /// <summary>
        /// Begin writing the opening tag once it is known that there are attributes present.
        /// </summary>
        public void FinishTag()
        {
            if (tagStarted == true)
            {
                output += "<" + (string)stack[0] + attrs + ">";
                tagStarted = false;
                attrs = "";
            }
        }

        /// <summary>
        /// Insert the content into the document.
        /// </summary>
        /// <param name="content"></param>
        public void Content(string content)
        {
            FinishTag();
            output += Utils.Encode(content);
        }

        /// <summary>
        /// Close the topmost tag.
        /// </summary>
        public void EndElement()
        {
            // A tag still pending is written before it is closed, so an empty element comes out as
            // <a></a>.
            FinishTag();
            string stackTop = (string)stack[0];
            // Remove drops the first matching entry, which is index 0, because the top of the
            // stack is the first element.
            stack.Remove(stackTop);
            output += "</" + stackTop + ">";
        }

        /// <summary>
        /// CLose all of the open tags in reverse order.
        /// </summary>
        public void EndAllElements()
        {
            while (stack.Count > 0)
            {
                this.EndElement();
            }
        }

        /// <summary>
        /// Retrieve the finished XML file.
        /// </summary>
        /// <returns></returns>
        public string GetOutput()
        {
            return output;
        }
    }
}
