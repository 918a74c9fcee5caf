/*
 * Command-line entry point that checks the arguments, builds an XLSX-to-CSV converter from the
 * given paths, picks the output encoding from the first argument and maps each kind of failure to
 * a numeric exit code. The arguments are the conversion type (1 or 2), the XLSX input path, the
 * CSV output path and the column-definition path. Each path has its surrounding quote characters
 * trimmed before use. Any exception is caught in Main, its message is printed to the console, and
 * the matching ReturnValue is returned instead of letting the process end with the exception.
 */
using System;
using System.IO;

namespace AddressBookConverter
{
    internal class ProgramParamException : Exception 
    {
        public ProgramParamException(string message) : base(message)
        { 
        }    
    }

    internal class ColumnHeaderDefException : Exception
    { 
        public ColumnHeaderDefException(string message) : base (message)
        { 
        }    
    }

    /// <summary>
    /// 申込者アドレス帳 データ変換処理
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Values of the first command-line argument; None is what a non-numeric argument parses
        /// to, and it falls to the default branch.
        /// </summary>
        private enum ConvertType
        { 
            None = 0,
            Xlsx2Csv_ShiftJIS = 1,
            Xlsx2Csv_UTF16LE = 2
        }

        /// <summary>
        /// Process exit codes returned from Main; Critical covers every exception not caught by a
        /// more specific handler, including ColumnHeaderDefException.
        /// </summary>
        private enum ReturnValue
        { 
            Success = 0,
            ParamError = 1,
            FileNotFound = 2,
            XlsxFileOpenError = 3,
            XlsxFileFormatError = 4,
            Critical = 255
        }

        static int Main(string[] args)
        {
            try
            { 
                if(args.Length<1)
                { 
                    throw new ProgramParamException("引数が足りません");
                }
                else
                {
                    int type = 0;
                    // TryParse leaves type at 0 when the argument is not an integer, so an
                    // argument such as "abc" ends in the parameter error branch.
                    int.TryParse(args[0], out type);
                    switch (type)
                    {
                        case (int)ConvertType.Xlsx2Csv_ShiftJIS:
                        case (int)ConvertType.Xlsx2Csv_UTF16LE:

                            if (args.Length < 4)
                            {
                                throw new ProgramParamException("引数が足りません");
                            }

                            Xlsx2CsvConverter xlsx2Csv = new Xlsx2CsvConverter();

                            xlsx2Csv.XlsxPath = args[1].Strip();
                            xlsx2Csv.OutputPath = args[2].Strip();
                            xlsx2Csv.CsvDefPath = args[3].Strip();

                            System.Text.Encoding encoding;
                            if(type == (int)ConvertType.Xlsx2Csv_ShiftJIS)
                            {
                                encoding = System.Text.Encoding.GetEncoding("shift_jis");
                            }
                            else
                            {
                                // Little-endian UTF-16 with the byte-order mark enabled, so the
                                // StreamWriter in Convert writes the mark at the start of the
                                // output file.
                                encoding = new System.Text.UnicodeEncoding(false, true);
                            }

                            xlsx2Csv.Convert(encoding);

                            break;
                        default:
                            throw new ProgramParamException("第１引数が間違っています");
                    }
                }

                return (int)ReturnValue.Success;
            }
            catch (ProgramParamException e)
            {
                Console.WriteLine(e.Message);
                return (int)ReturnValue.ParamError;
            }
            catch (FileNotFoundException e)
            {
                // This handler is listed before the IOException one because FileNotFoundException
                // derives from IOException; if they were swapped, a missing file would return
                // XlsxFileOpenError.
                Console.WriteLine(e.Message);
                return (int)ReturnValue.FileNotFound;
            }
            catch (IOException e)
            {
                Console.WriteLine(e.Message);
                return (int)ReturnValue.XlsxFileOpenError;
            }
            catch (FileFormatException e)
            {
                Console.WriteLine(e.Message);
                return (int)ReturnValue.XlsxFileFormatError;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(e.StackTrace);
                return (int)ReturnValue.Critical;
            }

        }
    }
}
