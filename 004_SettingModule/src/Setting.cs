/*
 * Loads the settings graph from a binary file when constructed and keeps it in memory, writing a
 * default graph if the file is missing or cannot be deserialized. Readers and editors delegate to
 * the All object, so edits stay in memory until saveSetting serializes the graph back over the
 * file.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace SettingModule
{
    public class Setting
    {
        private System.IO.FileStream input;
        private System.IO.FileStream output;
        private System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter;
        
        private string filepath = string.Empty;
        private All all;

        public Setting(String file)
        {
            this.filepath = file;
            this.binaryFormatter = new BinaryFormatter();

            // A missing file is first written with a default All so the read below always has
            // something to open.
            if (!System.IO.File.Exists(file))
            {
                output = new System.IO.FileStream(file, System.IO.FileMode.Create);
                all = new All();
                this.binaryFormatter.Serialize(output, all);
                output.Close();
            }

            // FileShare.Read lets other readers in but blocks writers, which is why the catch
            // closes this stream before reopening the file with Create.
            input = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
            try
            {
                // Any read failure, such as corrupt or incompatible content, replaces both the
                // file and the in-memory settings with defaults.
                all = (All)binaryFormatter.Deserialize(input);
            }
            catch (Exception)
            {
                input.Close();
                output = new System.IO.FileStream(file, System.IO.FileMode.Create);
                all = new All();
                this.binaryFormatter.Serialize(output, all);
                output.Close();
            }
            // Reached on both paths. Closing an already closed FileStream has no effect.
            input.Close();
        }

        // -----------------------------------------------------------------

        public General getGeneral()
        {
            return this.all.general;
        }

        // -----------------------------------------------------------------

        public Channel getChannel(int index)
        {
            // The index follows the array's current order, which is name order after adds. An
            // out-of-range index throws IndexOutOfRangeException.
            return this.all.ChannelCollection[index];
        }

        // -----------------------------------------------------------------

        public Channel[] getAllChannel()
        {
            // Returns the array that All holds, not a copy.
            return this.all.ChannelCollection;
        }

        // -----------------------------------------------------------------

        public void addChannel(Channel ch)
        {
            this.all.addChannel(ch);
        }

        // -----------------------------------------------------------------
        public void deleteChannel(int index)
        {
            this.all.deleteChannel(index);
        }

        /* -------------------------------------------------------------------------------*/
        public void modifyChannel(Channel ch)
        {
            this.all.modifyChannel(ch);
        }

        public void modifyChannel(int index, Channel ch)
        {
            this.all.modifyChannel(index, ch);
        }

        // -----------------------------------------------------------------


        /* ------------------文件保存或者覆盖-------------------------------*/
        public void saveSetting()
        {
            // If the file has vanished since construction, it is written and then read back, and
            // all is replaced by the deserialized copy. Objects obtained earlier through
            // getGeneral or getChannel are then no longer part of what is saved.
            if (!System.IO.File.Exists(this.filepath))
            {
                output = new System.IO.FileStream(this.filepath, System.IO.FileMode.Create);

                this.binaryFormatter.Serialize(output, all);
                output.Close();
                input = new System.IO.FileStream(this.filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                try
                {
                    all = (All)binaryFormatter.Deserialize(input);
                }
                catch (Exception)
                {
                    input.Close();
                    output = new System.IO.FileStream(this.filepath, System.IO.FileMode.Create);
                    all = new All();
                    this.binaryFormatter.Serialize(output, all);
                    output.Close();
                }
                input.Close();

            }
            else
            {
                try
                {
                    // Truncate empties the existing file before the graph is written.
                    output = new System.IO.FileStream(this.filepath, System.IO.FileMode.Truncate);
                  
                    this.binaryFormatter.Serialize(output, all);
                    output.Close();
                }
                catch (Exception e)
                {
                    // Errors are only printed to the console, and the caller gets no exception or
                    // result.
                    Console.WriteLine("DFSettingManager Setting Objects Setting.cs #149 Exception: " + e.Message);
                }
            }

        }
    }






}
