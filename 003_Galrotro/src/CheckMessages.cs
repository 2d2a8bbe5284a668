/*
 * Checks that Messages.XML in a bin directory, and one Messages_<folder>.XML in each of its
 * subfolders, each hold a Msg entry for every MessageID value, and writes the results to an
 * HtmlWriter. Check stores the writer and opens a collapsed section. It then runs CheckMessagesXML
 * on each file, which calls ReadMmsg once per id, and closes the section in its finally block.
 * CheckMessagesXML and ReadMmsg both add to the static numberOfErrors, which Check returns.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro
{
   public class CheckMessages
   {
      /// <summary>
      /// Static, so every instance shares it; Check does not reset it, so counts carry over between
      /// calls.
      /// </summary>
      static int numberOfErrors;

      #region Private Fields
      /// <summary>
      /// Set by Check before any file is read; CheckMessagesXML reports through it.
      /// </summary>
      private HtmlWriter htmlWriter;

      #endregion

      public int Check(string binDirectory, HtmlWriter hw)
      {
         if (string.IsNullOrEmpty(binDirectory))            
            throw new ArgumentNullException("binDirectory");
         if (!Directory.Exists(binDirectory))
            throw new FileNotFoundException(binDirectory);
         if (hw == null)
            throw new ArgumentNullException("hw");

         using (var tracer = new Tracer())
         {
            try
            {
               htmlWriter = hw;
               hw.InitCollapsed("Messages", "Messages in Messages.xml");

               CheckMessagesXML(binDirectory + "\\Messages.XML");
               
               hw.Info2Collapsed(" ");
               
               string[] subDirs = Directory.GetDirectories(binDirectory);

               foreach (string subDir in subDirs)
               {
                  // Subversion metadata folders hold no message file and are skipped.
                  if (subDir.EndsWith(".svn"))
                     continue;

                  DirectoryInfo dirInfo = new DirectoryInfo(subDir);

                  // For a subfolder named de this gives <subDir>\Messages_de.XML.
                  string s = subDir + "\\Messages_" + dirInfo.Name + ".XML";

                  CheckMessagesXML(s);

                  hw.Info2Collapsed(" ");
               }
               
               return numberOfErrors;
            }
            catch (Exception ex)
            {
               // Any exception ends the scan; the count reached so far is still returned.
               CheckOpCoFiles.ReportError(ex);
               return numberOfErrors;
            }
            finally
            {
               // Runs on both return paths, so the section opened by InitCollapsed is always
               // closed.
               hw.WriteCollapsed();
            }
         }
      }

      private void CheckMessagesXML(string fn)
      {       
         using (Tracer tracer = new Tracer(fn))
         {
            try
            {
               if (File.Exists(fn))
               {
                  int nErr = 0;

                  XmlDocument xmlDoc = new XmlDocument();
                  xmlDoc.Load(fn);

                  foreach (MessageID id in Enum.GetValues(typeof(MessageID)))
                  {
                     // A null result means the id has no Msg node; ReadMmsg has already counted
                     // it, so this only logs it.
                     QualaliaMessage msg = ReadMmsg(id, xmlDoc);

                     if (msg == null)
                     {
                        String s = fn.PadRight(40) + " " + id.ToString().PadRight(32) + " is missing!";

                        htmlWriter.Error2Collapsed(s);

                        nErr++;
                     }
                  }
                  
                  if (nErr == 0)                  
                     htmlWriter.Info2Collapsed(fn + " *OK*");
                  else
                     nErr++;
               }
               else
               {
                  // A missing file counts as a single error, however many ids it would lack.
                  numberOfErrors++;

                  htmlWriter.Error2Collapsed(fn + " does'nt exist!");                  
               }
            }
            catch (Exception ex)
            {
               // An exception here, such as a Msg without Show, Icon or Text, ends this file's
               // check but not Check's loop over folders.
               CheckOpCoFiles.ReportError(ex);
            }
         }
      }

      private QualaliaMessage ReadMmsg(MessageID id, XmlDocument xmlDoc)
      {
         bool show = false;
         string caption = string.Empty;

         // The id is formatted as its enum name, so the Id attribute must match that name exactly.
         XmlNode node = xmlDoc.SelectSingleNode("//Msg[@Id='" + id + "']");

         if (node != null)
         {
            XmlAttribute attr_show = node.Attributes["Show"];
            // Only the exact lowercase string true sets show.
            if (attr_show.InnerText == "true")
               show = true;

            XmlAttribute attr_icon = node.Attributes["Icon"];
            string iconText = attr_icon.InnerText;
            // Parsing ignores case, so warning and Warning give the same icon; an unknown name
            // throws.
            MessageBoxIcon icon = (MessageBoxIcon) Enum.Parse(typeof (MessageBoxIcon), iconText, true);

            XmlNode node_text = node.SelectSingleNode("./Text");
            string text = node_text.InnerText;

            XmlNode node_caption = node.SelectSingleNode("./Caption");
            // Caption is optional and stays empty when absent.
            if (node_caption != null)
             caption = node_caption.InnerText;

            return new QualaliaMessage(id, show, text, icon) { Caption = caption };
         }

         numberOfErrors++;
         return null;
      }
   }
}
