/*
 * Fills in the display fields of one entry in the form's photoinfocollection, and separately
 * parses "angle x width x height" text. GetDownloadedImage reads the photos.xml in the saved
 * file's folder and looks for an entry whose id equals the file name without its extension. When
 * it finds one, it copies the title and description from that entry. When no entry matches, or the
 * matched entry has no description, the photo is re-encoded through bmp2jpg and its EXIF property
 * items are turned into a multi-line ExifData caption. Both paths write back into the same
 * collection entry, so SavePath must already be set on it. Str2AngleResolution is independent of
 * that flow: it fills its two ref parameters from the parsed text or from defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Drawing.Imaging;
using DigitalFrame.XMLModule;
using DigitalFrame.StructureDefine;
using DigitalFrame.GeneralFunction;
using DigitalFrame.MessageDefine;
namespace DigitalFrame
{
    public partial class DFControlCenter : Form
    {
        /// <summary>
        /// Fills in title, description, EXIF caption and date for one downloaded photo. The title
        /// comes from the photos.xml beside the file when its id matches the file name without
        /// extension. Otherwise the camera metadata is read from the re-encoded image.
        /// </summary>
        private void GetDownloadedImage(int index, ChannelInfo ch)
        {
            // A fresh XML reader is made on each call. It is pointed at the folder of the current
            // photo before the list is read, so nothing is cached between photos.
            DFXMLModule xml = new DFXMLModule();
            // SavePath must be a non-null, valid path here, because FileInfo throws otherwise.
            FileInfo filepath = new FileInfo(photoinfocollection[index].SavePath);
            // The photo list is expected in the same folder as the saved file, under the fixed
            // name photos.xml.
            xml.PhotoFileName = filepath.DirectoryName + "\\photos.xml";
            // An empty list skips the loop entirely, so flag stays true and the whole result comes
            // from the image metadata in the fallback branch.
            List<XMLPhotoInfo> list = xml.GetPhotoCollection();
            // flag records that no XML id has matched yet. Only the matching branch clears it, and
            // the fallback block at the end tests it.
            bool flag = true;
            // Entries are compared in list order. If two entries share an id, the first one wins
            // because of the break at the end of the match.
            foreach (XMLPhotoInfo info in list)
            {
                string name = filepath.Name;
                // The file name without its extension is the key compared with the XML id. For
                // example "12345.jpg" matches id "12345".
                name = name.Replace(filepath.Extension, "");
                // The comparison is exact and case-sensitive. Because Replace removes every
                // occurrence of the extension text, "a.jpg.jpg" becomes "a" rather than "a.jpg".
                if (name == info.id)
                {
                    // The title is always overwritten on a match, even when the XML name is empty.
                    // The description is only overwritten when the XML description has text.
                    photoinfocollection[index].Title = info.name;
                    // An empty XML description leaves the Description already held by the
                    // collection entry unchanged.
                    if (info.description != string.Empty)
                    {
                        photoinfocollection[index].Description = info.description;
                    }
                    // For this one plugin the XML entry's description is blanked. This forces the
                    // EXIF caption branch below to run even when a description was copied. The
                    // change is made on the list item itself, not only on a local copy.
                    if (channel.PluginGUID == "{9059739F-3004-4262-9BD0-33BC4B10D1B5}")
                    {
                        info.description = "";
                    }
                    // Orientation is forced to "0" because the bitmap below is always built
                    // without rotation.
                    photoinfocollection[index].Orientation = "0";
                    // The same file is loaded unrotated and re-encoded through bmp2jpg with a
                    // 1200x1200 size. Metadata is read from that result rather than from the
                    // original file.
                    photoinfocollection[index].Bmp = bmp2jpg(image2array(DFGeneralFunction.RotatebyAngle(
                   System.Drawing.RotateFlipType.RotateNoneFlipNone, photoinfocollection[index].SavePath)), new System.Windows.Size(1200, 1200), false, false, false);
                    // When the matched entry keeps a non-empty description, this is the only
                    // ExifDateTime assignment that runs. In that case the entry's own DateTime is
                    // not preferred, unlike in the caption branch.
                    photoinfocollection[index].ExifDateTime = GetEXIFDateTime(photoinfocollection[index].Bmp);
                    // The EXIF caption is built only when the matched entry has no description,
                    // whether it is null or empty.
                    if (info.description == "" || info.description == null)
                    {
                        // The decoded Image gives access to PropertyItems and to its Width and
                        // Height. It is disposed after the resolution text is built, and every
                        // later line uses only strings.
                        Image img = Convert2Image(photoinfocollection[index].Bmp);
                        string make = "";
                        string model = "";
                        string exposure = "";
                        string isoLine = "";
                        string fnumber = "";
                        string fl = "";
                        string res = "";
                        string bias = "";
                        string camera = "";
                        // width and height hold only the raw tag values. They are never printed
                        // and only tell whether a dimension tag was seen.
                        uint width = 0, height = 0;
                        // Property types follow the EXIF/TIFF codes: 2 is ASCII, 3 is 16-bit
                        // SHORT, 4 is 32-bit LONG and 5 is RATIONAL (two 32-bit unsigned values,
                        // numerator then denominator). All multi-byte values are read
                        // little-endian, low byte first.
                        foreach (PropertyItem pi in img.PropertyItems)
                        {
                            // The Make test is a standalone if. The else-if chain below hangs off
                            // the Model test, so a Make item never blocks the other checks.
                            if (pi.Type == 2 && pi.Id == 0x10F)
                            {
                                // Encoding.ASCII turns any byte above 127 into '?'. Trim('\0')
                                // removes NULs at both ends, so a value padded with NULs shrinks
                                // to its text.
                                string maker = Encoding.ASCII.GetString(pi.Value);
                                maker = maker.Trim('\0');
                                make = maker;
                            }
                            // ASCII tags carry a trailing NUL that is trimmed off before use.
                            if (pi.Type == 2 && pi.Id == 0x110)
                            {
                                // The last Model tag met wins if several appear. The same holds
                                // for every field in this loop, since each branch simply reassigns
                                // its string.
                                string mde = Encoding.ASCII.GetString(pi.Value);
                                mde = mde.Trim('\0');
                                model = mde;
                            }
                            else if (pi.Type == 5 && pi.Id == 0x9201)
                            {
                                // Tag 0x9201 holds the shutter speed as an APEX value. Both it and
                                // 0x829A write exposure, so whichever property comes later in
                                // PropertyItems decides the text.
                                byte[] vl = pi.Value;
                                // Only a single rational of exactly 8 bytes is decoded. Any other
                                // length skips the whole rest of this item's checks for this
                                // property via continue.
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                // Bytes 4 to 7 form the denominator and bytes 0 to 3 the
                                // numerator. For example, bytes 01 00 00 00 FA 00 00 00 give
                                // 1/250.
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                // The APEX value comes from the rational, and the exposure time is
                                // 2 to the minus av. For example, av 8/1 gives pp 256 and d 1/256.
                                double av = (double)numerator / (double)denominator;
                                // Because the rational is read as unsigned, av is never negative,
                                // so pp is at least 1 and d is at most 1.
                                double pp = Math.Pow(2.0d, av);

                                double d = 1d / pp;
                                // Exposures of one second or longer are shown as whole seconds
                                // truncated. Shorter ones are shown as 1/N with N rounded.
                                if (d >= 1)
                                {
                                    // With unsigned av, this branch is reached only when av is 0,
                                    // which gives "Exposure: 1 s".
                                    exposure = "Exposure: " + (int)d + " s\n";
                                }
                                else
                                {
                                    // pp is rounded to the nearest whole number. For example, av
                                    // 6.32 gives pp of about 79.9, shown as "1/80 s".
                                    exposure = "Exposure: 1/" + (int)(Math.Round(pp)) + " s\n";
                                }
                            }
                            else if (pi.Type == 5 && pi.Id == 0x829A)
                            {
                                // Tag 0x829A holds the exposure time directly as seconds in
                                // numerator/denominator form.
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                // This divides two unsigned integers, so the quotient is truncated
                                // before it becomes a double. For example, 3/2 gives 1 and the
                                // text "Exposure: 1 s", while 1/250 gives 0 and falls to the else
                                // branch.
                                double d = numerator / denominator;
                                if (d >= 1)
                                {
                                    exposure = "Exposure: " + (int)d + " s\n";
                                }
                                else
                                {
                                    // A sub-second exposure is shown as the inverted fraction. For
                                    // example, 1/250 gives "1/250 s" and 10/2000 gives "1/200 s".
                                    exposure = "Exposure: 1/" + (int)(Math.Round((double)denominator / (double)numerator)) + " s\n";
                                }
                            }
                            else if (pi.Type == 5 && pi.Id == 0x829D)
                            {
                                // Tag 0x829D holds the f-number as a plain ratio. Its branch comes
                                // before the 0x9202 test, and 0x9202 is skipped once fnumber holds
                                // an "Aperture: F" text.
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                // The ratio is used as it stands. For example, 28/10 gives 2.8,
                                // shown as "Aperture: F2.8".
                                double d = (double)numerator / (double)denominator;
                                // Rounding keeps one decimal place. d.ToString() follows the
                                // current culture, so the decimal separator can be a comma.
                                d = Math.Round(d, 1);
                                fnumber = "Aperture: F" + d.ToString() + "\n";
                            }
                            else if (pi.Type == 5 && (pi.Id == 0x9202 && fnumber.IndexOf("Aperture: F") == -1))
                            {
                                // This branch runs only while no f-number text exists yet. If
                                // 0x829D appears later in the list, it overwrites the value
                                // derived here, so the direct f-number wins whenever both are
                                // present.
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                double d = (double)numerator / (double)denominator;
                                // APEX aperture converts as F = 2^(av/2). For example, av 4/1
                                // gives 2^2 = 4, so "Aperture: F4". av 3/1 gives 2.83, rounded to
                                // F2.8.
                                double pp = Math.Pow(2.0, d / 2.0);
                                // Rounding to one decimal turns 2^(5/2) = 5.657 into F5.7.
                                pp = Math.Round(pp, 1);
                                fnumber = "Aperture: F" + pp.ToString() + "\n";
                            }
                            else if (pi.Type == 3 && pi.Id == 0x8827)
                            {
                                // Tag 0x8827 is read as a single 16-bit SHORT. Any value that is
                                // not exactly two bytes long skips this property.
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 2)
                                {
                                    continue;
                                }
                                UInt16 iso = 0;
                                // The value is built from the low byte first. For example, bytes
                                // 90 01 give 0x0190 = 400, so the text is "ISO: 400".
                                iso = Convert.ToUInt16((vl[1] << 8) | vl[0]);
                                string strIso = iso.ToString();
                                isoLine = "ISO: " + strIso + "\n";
                            }
                            else if (pi.Type == 5 && pi.Id == 0x9204)
                            {
                                // The bias text produced here is never added to ExifData.
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                // Exposure bias and focal length are shown as the raw fraction
                                // without reducing it. For example, 50/1 gives "Focal Length:
                                // 50/1".
                                string d = numerator.ToString() + "/" + denominator.ToString();
                                bias = "Exposure Bias: " + d + "\n";
                            }
                            else if (pi.Type == 5 && pi.Id == 0x920A)
                            {
                                // Like bias, the focal length text is only filled in, never shown.
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                string d = numerator.ToString() + "/" + denominator.ToString();
                                fl = "Focal Length: " + d + "\n";
                            }
                            else if (pi.Type == 5 && pi.Id == 0x9206)
                            {
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                string d = numerator.ToString() + "/" + denominator.ToString();
                                string subject = "Subject: " + d + "\n";
                            }
                            else if (pi.Type == 5 && pi.Id == 0x829D)
                            {
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                float d = (float)numerator / (float)denominator;
                                string format = "F-Number: " + d.ToString() + "\n";
                            }
                            else if (pi.Type == 5 && pi.Id == 0x9203)
                            {
                                byte[] vl = pi.Value;
                                if (pi.Value.Length != 8)
                                {
                                    continue;
                                }
                                UInt32 numerator = 0;
                                UInt32 denominator = 0;
                                denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                                numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                float d = (float)numerator / (float)denominator;
                                string format = "Brightness: " + d.ToString() + "\n";
                            }

                            if (pi.Type == 2 && (pi.Id == 0x8298))
                            {
                                string por = Encoding.ASCII.GetString(pi.Value);
                                por = por.Trim('\0');
                                string format = "Copyright: " + por + "\n";
                            }
                            if (pi.Type == 2 && (pi.Id == 0x131))
                            {
                                string por = Encoding.ASCII.GetString(pi.Value);
                                por = por.Trim('\0');
                                string format = "Software: " + por + "\n";
                            }
                            if (pi.Type == 2 && (pi.Id == 0x07))
                            {
                                string version = Encoding.ASCII.GetString(pi.Value);
                                version = version.Trim('\0');
                                string format = "Firmware: v" + version + "\n";
                            }
                            // The orientation is read here but not applied. The bitmap was already
                            // built with RotateNoneFlipNone and Orientation is set to "0".
                            if (pi.Id == 0x112 && pi.Type == 3)
                            {
                                byte[] vl = pi.Value;
                                // Only the first two bytes are read, as one little-endian SHORT.
                                UInt32 orientation = Convert.ToUInt32((vl[1] << 8) | vl[0]);
                                if (orientation == 1 ||
                                    orientation == 2 ||
                                    orientation == 3 ||
                                    orientation == 4 ||
                                    orientation == 5 ||
                                    orientation == 6 ||
                                    orientation == 7)
                                {

                                }
                            }
                            // Pixel dimensions count only when stored as LONG. The text uses the
                            // decoded image's Width and Height, not the tag values, so it reflects
                            // the re-encoded bitmap.
                            if (pi.Type == 4)
                            {
                                // A later A002 or A003 item replaces the earlier value of the same
                                // tag.
                                if (pi.Id == 0xA002)
                                {
                                    byte[] vl = pi.Value;
                                    width = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                }
                                else if (pi.Id == 0xA003)
                                {
                                    byte[] vl = pi.Value;
                                    height = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                                }
                                // This fires as soon as either dimension tag has been seen. Once
                                // set, res is not replaced by the N/A default below.
                                if ((width != 0) || (height != 0))
                                {
                                    // The text is rebuilt each time a LONG property arrives once a
                                    // dimension is known, but it always holds the same img.Width
                                    // and img.Height.
                                    res = "Res: " + img.Width + "x" + img.Height + "\n";
                                }
                            }
                        }
                        // The caption names only the model. The make is used only to look for its
                        // first word inside the model string.
                        if (make.Length > 0 || model.Length > 0)
                        {
                            // The make is only used for a regex search. ipt is built but not read
                            // again.
                            string ipt = make;
                            ipt += " ";
                            Regex r = new Regex("(.*?) (.*?)");
                            MatchCollection mc = r.Matches(make);
                            foreach (Match m in mc)
                            {
                                // The regex is lazy, so for a make such as "AB CD" the first group
                                // is "AB". The loop only compares this against the model and then
                                // stops.
                                string cam = m.Groups[1].Value.TrimEnd(' ');
                                if (model.IndexOf(cam) != -1)
                                {
                                    break;
                                }
                            }

                            // If only the make was found, the model is empty, and the text is
                            // "Camera:\n \n" with a blank model line.
                            camera = "Camera:\n " + model + "\n";
                        }
                        else
                        {
                            // This text is used when neither a Make nor a Model ASCII tag was
                            // present.
                            camera = "Camera: N/A\n";
                        }
                        // When no dimension tags are found, the image's own size is shown instead
                        // of N/A, because the second assignment replaces the first.
                        if (res.Length == 0)
                        {
                            res = "Res: N/A\n";
                            res = "Res: " + img.Width + "x" + img.Height + "\n";
                        }
                        // From here on only the strings are used. The Bmp data on the entry is
                        // still held for the date lookup below.
                        img.Dispose();
                        // Each missing field gets its own N/A line, so every part of the caption
                        // is always present and always ends in a newline.
                        if (exposure.Length == 0)
                        {
                            exposure = "Exposure: N/A\n";
                        }
                        if (fnumber.Length == 0)
                        {
                            fnumber = "Aperture: N/A\n";
                        }
                        if (fl.Length == 0)
                        {
                            fl = "Focal Length: N/A\n";
                        }
                        if (isoLine.Length == 0)
                        {
                            isoLine = "ISO: N/A\n";
                        }
                        if (bias.Length == 0)
                        {
                            bias = "Exposure Bias: N/A\n";
                        }

                        // The Description is replaced by the Title in this branch. The info text
                        // goes into ExifData as title, camera, resolution, exposure, aperture and
                        // ISO. Focal length and bias are prepared but not included.
                        photoinfocollection[index].Description = photoinfocollection[index].Title;
                        // The caption joins its pieces in a fixed order. For example, it could be
                        // "Title\nCamera:\n M1\nRes: 1200x900\nExposure: 1/250 s\nAperture:
                        // F2.8\nISO: 400\n".
                        photoinfocollection[index].ExifData = photoinfocollection[index].Title + "\n" + camera + res +
                            exposure +
                            fnumber +
                            isoLine;
                        // A date already held on the entry takes precedence over the one read from
                        // the image metadata.
                        if (photoinfocollection[index].DateTime == null || photoinfocollection[index].DateTime == string.Empty)
                        {
                            // This recomputes the same date already set above. Only the else
                            // branch changes the outcome.
                            photoinfocollection[index].ExifDateTime = GetEXIFDateTime(photoinfocollection[index].Bmp);
                        }
                        else
                        {
                            // DateTime is copied as is, with no parsing or format check.
                            photoinfocollection[index].ExifDateTime = photoinfocollection[index].DateTime;
                        }
                    }      
                    // Clearing the flag and breaking stops at the first matching XML id. This also
                    // keeps the fallback branch below from running.
                    flag = false;
                    // Without this break, later XML entries with the same id would run the whole
                    // match again and rebuild Bmp.
                    break;
                }
            }
            // No XML entry matched, so everything comes from the image itself, and the title
            // becomes the file name.
            if (flag)
            {
                // The fallback builds Bmp in the same way as the matched branch, so both paths
                // hand the same kind of image to Convert2Image.
                photoinfocollection[index].Bmp = bmp2jpg(image2array(DFGeneralFunction.RotatebyAngle(
                   System.Drawing.RotateFlipType.RotateNoneFlipNone, photoinfocollection[index].SavePath)), new System.Windows.Size(1200, 1200), false, false, false);
                // The EXIF date is computed here and again below when DateTime is empty. The later
                // assignment is the one that counts.
                photoinfocollection[index].ExifDateTime = GetEXIFDateTime(photoinfocollection[index].Bmp);
                // From here the metadata scan repeats the matched branch. Only its labels differ,
                // and its title comes from the file name instead of the XML.
                Image img = Convert2Image(photoinfocollection[index].Bmp);
                string make = "";
                string model = "";
                string exposure = "";
                string isoLine = "";
                string fnumber = "";
                string fl = "";
                string res = "";
                string bias = "";
                string camera = "";
                uint width = 0, height = 0;
                // The same branch order applies here. ASCII Make is tested separately, the else-if
                // chain starts at Model, and the later standalone tests run for every property
                // that did not hit continue.
                foreach (PropertyItem pi in img.PropertyItems)
                {
                    if (pi.Type == 2 && pi.Id == 0x10F)
                    {
                        string maker = Encoding.ASCII.GetString(pi.Value);
                        maker = maker.Trim('\0');
                        make = maker;
                    }
                    if (pi.Type == 2 && pi.Id == 0x110)
                    {
                        string mde = Encoding.ASCII.GetString(pi.Value);
                        mde = mde.Trim('\0');
                        model = mde;
                    }
                    else if (pi.Type == 5 && pi.Id == 0x9201)
                    {
                        // A continue here also skips the orientation and dimension tests for the
                        // same property item.
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        // For example, av 10/1 gives pp 1024, shown as "Exposure: 1/1024 s".
                        double av = (double)numerator / (double)denominator;
                        double pp = Math.Pow(2.0d, av);

                        double d = 1d / pp;
                        if (d >= 1)
                        {
                            exposure = "Exposure: " + (int)d + " s\n";
                        }
                        else
                        {
                            exposure = "Exposure: 1/" + (int)(Math.Round(pp)) + " s\n";
                        }
                    }
                    else if (pi.Type == 5 && pi.Id == 0x829A)
                    {
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        // As in the matched branch, integer division gives 0 for any fraction
                        // below one second. This sends values such as 1/60 to the else branch,
                        // which shows "1/60 s".
                        double d = numerator / denominator;
                        if (d >= 1)
                        {
                            exposure = "Exposure: " + (int)d + " s\n";
                        }
                        else
                        {
                            exposure = "Exposure: 1/" + (int)(Math.Round((double)denominator / (double)numerator)) + " s\n";
                        }
                    }
                    else if (pi.Type == 5 && pi.Id == 0x829D)
                    {
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        double d = (double)numerator / (double)denominator;
                        d = Math.Round(d, 1);
                        fnumber = "Aperture: F" + d.ToString() + "\n";
                    }
                    else if (pi.Type == 5 && (pi.Id == 0x9202 && fnumber.IndexOf("Aperture: F") == -1))
                    {
                        // This branch is reached only when no f-number text exists yet. For
                        // example, av 4/1 gives F4.
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        double d = (double)numerator / (double)denominator;
                        double pp = Math.Pow(2.0, d / 2.0);
                        pp = Math.Round(pp, 1);
                        fnumber = "Aperture: F" + pp.ToString() + "\n";
                    }
                    else if (pi.Type == 3 && pi.Id == 0x8827)
                    {
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 2)
                        {
                            continue;
                        }
                        // For example, bytes E8 03 give 1000, shown as "ISO Speed: 1000".
                        UInt16 isoSpeed = 0;
                        isoSpeed = Convert.ToUInt16((vl[1] << 8) | vl[0]);
                        string strIso = isoSpeed.ToString();
                        // This branch labels the value "ISO Speed", unlike the matched branch,
                        // which uses "ISO". Any text parsing the caption must accept both.
                        isoLine = "ISO Speed: " + strIso + "\n";
                    }
                    else if (pi.Type == 5 && pi.Id == 0x9204)
                    {
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        string d = numerator.ToString() + "/" + denominator.ToString();
                        bias = "Exposure Bias: " + d + "\n";
                    }
                    else if (pi.Type == 5 && pi.Id == 0x920A)
                    {
                        // Focal length stays in raw numerator/denominator form and is left out of
                        // ExifData.
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        string d = numerator.ToString() + "/" + denominator.ToString();
                        fl = "Focal Length: " + d + "\n";
                    }
                    else if (pi.Type == 5 && pi.Id == 0x9206)
                    {
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        string d = numerator.ToString() + "/" + denominator.ToString();
                        string subject = "Subject: " + d + "\n";
                    }
                    else if (pi.Type == 5 && pi.Id == 0x829D)
                    {
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        float d = (float)numerator / (float)denominator;
                        string format = "F-Number: " + d.ToString() + "\n";
                    }
                    else if (pi.Type == 5 && pi.Id == 0x9203)
                    {
                        byte[] vl = pi.Value;
                        if (pi.Value.Length != 8)
                        {
                            continue;
                        }
                        UInt32 numerator = 0;
                        UInt32 denominator = 0;
                        denominator = Convert.ToUInt32((vl[7] << 24) | (vl[6] << 16) | (vl[5] << 8) | vl[4]);
                        numerator = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        float d = (float)numerator / (float)denominator;
                        string format = "Brightness: " + d.ToString() + "\n";
                    }

                    if (pi.Type == 2 && (pi.Id == 0x8298))
                    {
                        string por = Encoding.ASCII.GetString(pi.Value);
                        por = por.Trim('\0');
                        string format = "Copyright: " + por + "\n";
                    }
                    if (pi.Type == 2 && (pi.Id == 0x131))
                    {
                        string por = Encoding.ASCII.GetString(pi.Value);
                        por = por.Trim('\0');
                        string format = "Software: " + por + "\n";
                    }
                    if (pi.Type == 2 && (pi.Id == 0x07))
                    {
                        string version = Encoding.ASCII.GetString(pi.Value);
                        version = version.Trim('\0');
                        string format = "Firmware: v" + version + "\n";
                    }
                    if (pi.Id == 0x112 && pi.Type == 3)
                    {
                        byte[] vl = pi.Value;
                        UInt32 orientation = Convert.ToUInt32((vl[1] << 8) | vl[0]);
                        if (orientation == 1 ||
                            orientation == 2 ||
                            orientation == 3 ||
                            orientation == 4 ||
                            orientation == 5 ||
                            orientation == 6 ||
                            orientation == 7)
                        {

                        }
                    }
                    // Only LONG-typed dimension tags count here. A SHORT-typed A002 or A003 leaves
                    // res empty until the fallback below.
                    if (pi.Type == 4)
                    {
                        if (pi.Id == 0xA002)
                        {
                            byte[] vl = pi.Value;
                            width = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        }
                        else if (pi.Id == 0xA003)
                        {
                            byte[] vl = pi.Value;
                            height = Convert.ToUInt32((vl[3] << 24) | (vl[2] << 16) | (vl[1] << 8) | vl[0]);
                        }
                        if ((width != 0) || (height != 0))
                        {
                            res = "Res: " + img.Width + "x" + img.Height + "\n";
                        }
                    }
                }
                // The camera line depends on the model text. A make alone still produces a camera
                // line, with an empty model.
                if (make.Length > 0 || model.Length > 0)
                {
                    string ipt = make;
                    ipt += " ";
                    Regex r = new Regex("(.*?) (.*?)");
                    MatchCollection mc = r.Matches(make);
                    foreach (Match m in mc)
                    {
                        string cam = m.Groups[1].Value.TrimEnd(' ');
                        if (model.IndexOf(cam) != -1)
                        {
                            break;
                        }
                    }

                    // An indented model name on its own line matches the format of the matched
                    // branch.
                    camera = "Camera:\n " + model + "\n";
                }
                else
                {
                    camera = "Camera: N/A\n";
                }
                // As in the matched branch, the image size overwrites the N/A text.
                if (res.Length == 0)
                {
                    // The image's own size replaces the N/A text, so res always ends as "Res:
                    // WxH".
                    res = "Resolution: N/A\n";
                    res = "Res: " + img.Width + "x" + img.Height + "\n";
                }
                // The image is released before the entry's fields are written, and only the
                // strings are kept.
                img.Dispose();
                if (exposure.Length == 0)
                {
                    exposure = "Exposure: N/A\n";
                }
                if (fnumber.Length == 0)
                {
                    fnumber = "Aperture: N/A\n";
                }
                if (fl.Length == 0)
                {
                    fl = "Focal Length: N/A\n";
                }
                if (isoLine.Length == 0)
                {
                    // The N/A label here also uses "ISO Speed", in line with this branch's value
                    // label.
                    isoLine = "ISO Speed: N/A\n";
                }
                if (bias.Length == 0)
                {
                    bias = "Exposure Bias: N/A\n";
                }

                //是本地图片
                if (photoinfocollection[index].SavePath != null)
                {
                    // The FileInfo is rebuilt from SavePath because the earlier one is scoped to
                    // this method. The same path is checked for existence here.
                    FileInfo fpath = new FileInfo(photoinfocollection[index].SavePath);
                    if (fpath.Exists)
                    {
                        // The title includes the extension, for example "12345.jpg". If the file
                        // is missing, Title keeps whatever value the entry already had.
                        photoinfocollection[index].Title = fpath.Name;
                    }
                }
                // The description always mirrors the title on this path, so any earlier
                // description is replaced.
                photoinfocollection[index].Description = photoinfocollection[index].Title;
                // The layout is the same as in the matched branch, so the first line of the
                // caption is the file name.
                photoinfocollection[index].ExifData = photoinfocollection[index].Title + "\n" + camera + res +
                    exposure +
                    fnumber +
                    isoLine;
                // A non-empty DateTime on the entry overrides the EXIF date computed above. A null
                // or empty one keeps the EXIF date.
                if (photoinfocollection[index].DateTime == null || photoinfocollection[index].DateTime == string.Empty)
                {
                    photoinfocollection[index].ExifDateTime = GetEXIFDateTime(photoinfocollection[index].Bmp);
                }
                else
                {
                    photoinfocollection[index].ExifDateTime = photoinfocollection[index].DateTime;
                }
            }
        }
        /// <summary>
        /// Parses "angle x width x height" text such as "90x1024x768" into angle 90 and size
        /// 1024x768. If any group fails to parse, size falls back to 800x480. Angle may then hold 0
        /// or a partly parsed value, because TryParse always writes its out parameter.
        /// </summary>
        private void Str2AngleResolution(string AR,ref int angle, ref System.Windows.Size size)
        {
            //AR=角度x宽度x高度
            Regex r = new Regex("(\\d+)x(\\d+)x(\\d+)");
            // Match finds the first occurrence anywhere in AR, so "rot 90x1024x768 px" still
            // parses. AR must not be null, because Regex.Match throws on null input.
            Match m = r.Match(AR);
            // w and h are only used after all three parses succeed. A width or height too large
            // for int makes TryParse fail and selects the default size.
            int w = 0, h = 0;
            // When the regex does not match, every group value is empty and the first TryParse
            // fails. This covers null-free garbage input with the default size.
            if (
                        int.TryParse(m.Groups[1].Value, out angle)
                        &&
                        int.TryParse(m.Groups[2].Value, out w)
                        &&
                        int.TryParse(m.Groups[3].Value, out h)
                        )
            {
                // The groups hold only digits, so w and h are never negative, which
                // System.Windows.Size requires.
                size = new System.Windows.Size(w, h);
            }
            else
            {
                // The default applies both to input that does not match and to input with too few
                // groups, such as "90x1024".
                size = new System.Windows.Size(800, 480);//默认
            }
        }
    }
}
