/*
 * Looks up a program's published version by downloading a plain-text list and taking the four-part
 * number from the first line that contains the program name. If none is found, it throws.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Updater
{
    class CheckUpdate
    {
        public CheckUpdate()
        {
        }

        public string getVersionByProgramName(string programName)
        {
            string str;
            string versionFound = null;
            using (WebClient wc = new WebClient())
            {
                str = Encoding.ASCII.GetString(wc.DownloadData(@"http://www.alvaria.example//dbaseversions.txt"));
            }
            StringReader sr = new StringReader(str);
            while (sr.Peek() > 0)
            {
                string line = sr.ReadLine();
                if (line.Contains(programName))
                {
                    Regex r = new Regex(@"[0-9]+\.[0-9]+\.[0-9]+\.[0-9]+");
					Match m = r.Match(line);
                    if (m.Success)
                    {
					    versionFound = m.Groups[0].ToString();
					}
					// The loop stops at the first line containing the name even if that line has
					// no version, so later lines are never tried; that case ends in the exception
					// below.
					break;
                }
            }
            sr.Close();
			if (versionFound != null)
			{
				return versionFound;
			} else {
				throw new Exception();
			}
        }
    }
}
