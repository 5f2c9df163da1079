/*
 * Serializes save state to and from a byte blob, and parses it back. The blob is the eight-byte
 * ASCII magic CTR_SAVE, then the UTF-8 name and a zero byte, a flag byte, a four-byte big-endian
 * offset, a 64-byte id, and the raw save bytes to the end. CreateSavePayload writes this layout
 * and ReadSave parses it.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Security.Cryptography;
using Ionic.Zip;
namespace DiskWriter {
    public class SaveData {
        public string ctr_name;
        public bool nand_save;
        public int nand_save_offset;
        public byte[] unique_id;
        public byte[] save_data;

        /// <summary>
        /// Used only by ReadSave, which fills every field itself.
        /// </summary>
        private SaveData() {

        }
        /// <summary>
        /// Leaves save_data null, so it must be assigned before CreateSavePayload is called.
        /// </summary>
        public SaveData(ImageParameters image_params) {
            ctr_name = image_params.ctr_name;
            nand_save = image_params.nand_save;
            nand_save_offset = image_params.nand_save_offset;
            unique_id = image_params.unique_id;
        }

        public static SaveData ReadSave(String filename) {
            try {
                FileStream sfs = File.OpenRead(filename);
                byte[] magic = new byte[8];
                sfs.Read(magic,0,8);
                sfs.Close();

                // A file shorter than eight bytes leaves the magic zero-filled, so it is rejected
                // here.
                if (magic[0] != 'C' ||
                    magic[1] != 'T' ||
                    magic[2] != 'R' ||
                    magic[3] != '_' ||
                    magic[4] != 'S' ||
                    magic[5] != 'A' ||
                    magic[6] != 'V' ||
                    magic[7] != 'E') {
                    return null;
                }
                byte[] buffer = File.ReadAllBytes(filename);
                SaveData retval = new SaveData();

                int read_ptr;
                int seglen=0;
                read_ptr = 8;
                // The name ends at the first zero byte, and at most 16 bytes are scanned for it.
                for (seglen=0; seglen < 16; seglen++) {
                    if (buffer[read_ptr+seglen] == 0) {
                        break;
                    }
                }
                byte[] seg = new byte[seglen];
                Array.Copy(buffer, read_ptr, seg, 0, seglen);
                retval.ctr_name = System.Text.Encoding.UTF8.GetString(seg);
                // Adding one skips the zero terminator.
                read_ptr += seglen + 1;
                if (buffer[read_ptr] == 0) {
                    retval.nand_save = false;
                } else {
                    retval.nand_save = true;
                }
                read_ptr++;
                // Rebuilds the offset most significant byte first, so bytes 00 01 02 00 give
                // 0x00010200.
                retval.nand_save_offset = buffer[read_ptr++];
                retval.nand_save_offset <<= 8;
                retval.nand_save_offset |= buffer[read_ptr++];
                retval.nand_save_offset <<= 8;
                retval.nand_save_offset |= buffer[read_ptr++];
                retval.nand_save_offset <<= 8;
                retval.nand_save_offset |= buffer[read_ptr++];
                retval.unique_id = new byte[0x40];
                Array.Copy(buffer, read_ptr, retval.unique_id, 0, 64);
                read_ptr += 64;
                // Everything after the 64-byte id is save data, which may be empty.
                retval.save_data = new byte[buffer.Length - read_ptr];
                Array.Copy(buffer, read_ptr, retval.save_data, 0, buffer.Length - read_ptr);
                return retval;
            } catch (Exception ) {
            }
            return null;
        }

        public byte[] CreateSavePayload() {
            byte[] verstr = System.Text.Encoding.UTF8.GetBytes(ctr_name);
            // The 78 fixed bytes are the 8-byte magic, the terminator, the flag, 4 offset bytes
            // and the 64-byte id. For the name "ABC", the flag lands at 12, the id at 17 and the
            // save data at 81.
            byte[] retval = new byte[save_data.Length + 64 + 14 + verstr.Length];
            retval[0] = (byte)'C';
            retval[1] = (byte)'T';
            retval[2] = (byte)'R';
            retval[3] = (byte)'_';
            retval[4] = (byte)'S';
            retval[5] = (byte)'A';
            retval[6] = (byte)'V';
            retval[7] = (byte)'E';

            Array.Copy(verstr, 0, retval, 8, verstr.Length);
            // Index 8+length is left at its zeroed default and serves as the name terminator.
            retval[9+verstr.Length] = (byte)(nand_save?1:0);
            retval[10 + verstr.Length] = (byte)((nand_save_offset >> 24) & 0xff);
            retval[11 + verstr.Length] = (byte)((nand_save_offset >> 16) & 0xff);
            retval[12 + verstr.Length] = (byte)((nand_save_offset >> 8) & 0xff);
            retval[13 + verstr.Length] = (byte)((nand_save_offset >> 0) & 0xff);
            // unique_id must hold at least 64 bytes, or Array.Copy throws.
            Array.Copy(unique_id, 0, retval, verstr.Length+14, 64);
            Array.Copy(save_data, 0, retval, verstr.Length + 14+64, save_data.Length);
            return retval;
        }
    }
}
