using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text;
using System.Security.Principal;
using System.Security.Cryptography;

namespace NS_3D_Projection
{
    //
    // Description: This class sets out some standard functions used throughout the Application
    //
    internal class Utils
    {
                //
                // AppInstallFolder: 
                //		This method will provide the app. install folder, not the execuable bin\debug
                //	
                internal static string GetInstallFolder()
                {
                    // This is the folder the app domain loaded from, which is the folder holding
                    // the executable.
                    return AppDomain.CurrentDomain.BaseDirectory;
                }

                //
                // Method Name: ConvertRowColToString
                //
                // Description: This function will convert a rows and col info into a string
                //				 that can be displayed as a well designation; i.e. A1, A2, etc...
                //
                internal static string ConvertRowColToString(int p_nRow, int p_nCol)
                {
                    // Row and column are zero-based. Row 0 becomes 'A' and column 0 becomes "1",
                    // so (1, 11) gives "B12".
                    return Convert.ToChar(Convert.ToByte('A') + p_nRow).ToString() + (p_nCol + 1).ToString();
                }
                internal static string ConvertRowColToStringLeadingZero(int p_nRow, int p_nCol)
                {
                    // The column is padded to two digits, so (0, 0) gives "A01" and (1, 11) gives
                    // "B12".
                    return Convert.ToChar(Convert.ToByte('A') + p_nRow).ToString() + (p_nCol + 1).ToString("00");
                }

                //
                // Method Name: ConvertStringToRowCol
                //
                // Description: This function will convert a string well designation; i.e. A1, A2, etc...
                //              into a row/col byte representation.
                //
                internal static void ConvertStringToRowCol(string WellCoordinate, out byte p_byRow, out byte p_byCol)
                {
                    // Only the text before the first space is used, so "B12 extra" is read as
                    // "B12".
                    string[] CoordParts = WellCoordinate.Split(' ');
                    // The row is the first letter's offset from 'A', so 'B' gives 1.
                    p_byRow = Convert.ToByte(Convert.ToChar(CoordParts[0].Substring(0, 1)) - 'A');
                    // The digits after the letter are made one-based to zero-based, so "B12" gives
                    // column 11. A leading zero, as in "B01", is also accepted.
                    p_byCol = Convert.ToByte(Convert.ToByte(Convert.ToInt16(CoordParts[0].Substring(1))) - 1);
                }

                //
                // Method Name: DisplayMessage
                //
                // Description: This function will display an error message
                //
                internal static void DisplayMessage(string Message, string Title)
                {
                        // The dialog is modal, so this call returns only after the user closes it.
                        MsgTitleBox MessageBox = new MsgTitleBox(Title, Message);
                        MessageBox.ShowDialog();
                }

                // Method Name: DisplayMessage
                //
                // Description: This function will display an error message sent from a UserControl
                //
                internal static void DisplayMessage(string Message, string Title, HorizontalAlignment p_MsgTextAlignment)
                {
                        MsgTitleBox MessageBox = new MsgTitleBox(Title, Message);
                        // The alignment is applied after construction because the constructor
                        // leaves the message text alignment at its default.
                        MessageBox.Message.HorizontalContentAlignment = p_MsgTextAlignment;

                        MessageBox.ShowDialog();
                }

                
                // Method Name: DisplayMessage
                //
                // Description: This function will display an error message that does not include a title 
                //
                internal static void DisplayMessage(string Message)
                {
                        // This overload hides the title row.
                        MsgTitleBox MessageBox = new MsgTitleBox(Message);
                        MessageBox.ShowDialog();
                }

                // Method Name: DisplayMessage
                //
                // Description: This function will display an error message that does not include a title sent from a UserControl
                //
                internal static void DisplayMessage(string Message, HorizontalAlignment p_MsgTextAlignment)
                {
                        MsgTitleBox MessageBox = new MsgTitleBox(Message);
                        MessageBox.Message.HorizontalContentAlignment = p_MsgTextAlignment;
                        MessageBox.ShowDialog();
                }

                // Method Name: DisplayMessage
                //
                // Description: This function will allow an error message to self time out.
                //
                internal static void DisplayMessage(string p_strMessage, int p_nMSecToDisplay)
                {
                        // MsgBox is given a display time in milliseconds along with the message.
                        MsgBox MessageBox = new MsgBox(p_strMessage, p_nMSecToDisplay);
                        MessageBox.ShowDialog();
                }

 

                //
                // Method Name:  DeserializeString
                //
                //	Description:	This function will deserialize a string from a file
                //
                //
                internal static string DeserializeString(string filename)
                {
                    // A missing file or a failed read returns the empty string, so callers cannot
                    // tell those cases from a stored empty string.
                    string ReturnString = "";
                    // The existence check is silent, so a missing file shows no dialog.
                    if (FileExists(filename, true))
                    {
                        // We can use the XmlSerializer class to deserizlie the string
                        XmlSerializer myXmlSerializer = new XmlSerializer(typeof(String));
                        try
                        {
                            using (FileStream myFileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                            {
                                // Deserialize the data and cast the object to the correct type
                                ReturnString = (string)myXmlSerializer.Deserialize(myFileStream);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors are reported in a dialog, not thrown.
                            DisplayMessage(GetGenericExceptionMsgDetails(ref ex));
                        }
                    }
                    return ReturnString;
                }


                //
                // Method Name:  SerializeString
                //
                //		Description:	This function will serialize a string to a file         
                //
                //
                internal static void SerializeString(string filename, string strSource)
                {
                    
                    try
                    {
                        // We can use the XmlSerializer class to serizlie the string
                        XmlSerializer myXmlSerializer = new XmlSerializer(typeof(string));
                        // StreamWriter creates the file or overwrites an existing one.
                        using (TextWriter myStreamWriter = new StreamWriter(filename))
                        {
                            myXmlSerializer.Serialize(myStreamWriter, strSource);
                        }
                    }
                    catch (Exception ex)
                    {
                        DisplayMessage(GetGenericExceptionMsgDetails(ref ex));
                    }
                }

                //
                // Method:	FileExists   
                //
                //    Description:     This function will check for a files existence
                //    
                //
                internal static bool FileExists(string p_strFilePath, bool bSilent)
                {
                    FileInfo iFile = new FileInfo(p_strFilePath);
                    // The dialog appears only when the file is missing and the caller did not ask
                    // for silence.
                    if ((iFile.Exists == false) && (bSilent == false))
                    {
                        DisplayMessage("The following file could not be found: \r\n" + p_strFilePath, "File Not Found");
                        return false;
                    }
                    return iFile.Exists;
                }

                //
                // Method Name:  DeserializeObject
                //
                //		Description:	This function will deserialize an object from a file
                //
                //
                internal static object DeserializeObject(string filename, Type tyObjType)
                {
                    // Returns null when the file is missing or cannot be deserialized. The caller
                    // casts the result to the requested type.
                    object oDeserializedObj = null;
                    if (FileExists(filename, true))
                    {
                        // We can use the XmlSerializer class to deserizlie the field3D data
                        XmlSerializer myXmlSerializer = new XmlSerializer(tyObjType);
                        try
                        {
                            using (FileStream myFileStream = File.OpenRead(filename))
                            {
                                // Deserialize the data; the caller casts it to the type it asked for
                                oDeserializedObj = myXmlSerializer.Deserialize(myFileStream);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The file name is placed before the error details so the user can
                            // tell which file failed.
                            Utils.DisplayMessage(filename + "\r\n" + Utils.GetGenericExceptionMsgDetails(ref ex));
                        }
                    }
                    return oDeserializedObj;
                }


                //
                // Method Name:  SerializeObject
                //
                //		Description:	This function will serialize an object to a file         
                //
                //
                internal static void SerializeObject(string filename, Type tyObjType, object objData)
                {
                    try
                    {
                        // We can use the XmlSerializer class to serizlie the object
                        XmlSerializer myXmlSerializer = new XmlSerializer(tyObjType);
                        // An existing file is overwritten. If serialization throws partway
                        // through, the file may be left partly written.
                        using (TextWriter myStreamWriter = new StreamWriter(filename))
                        {
                            myXmlSerializer.Serialize(myStreamWriter, objData);
                        }
                    }
                    catch (Exception ex)
                    {
                        Utils.DisplayMessage(filename + "\r\n" + Utils.GetGenericExceptionMsgDetails(ref ex));
                    }
                }

                //
                // Method Name:  DeserializeXMLFileToXMLString
                //
                //		Description:	This function will read the data out of a file that contains XML and
                //                      return that data as a string.
                internal static string DeserializeXMLFileToXMLString(string p_FileName)
                {
                    string strReturnString = "";
                    // A missing file returns the empty string and shows no message.
                    FileInfo fiXMLFile = new FileInfo(p_FileName);
                    if (fiXMLFile.Exists == true)
                    {
                        try
                        {
                            using (FileStream fsXmlFile = File.OpenRead(p_FileName))
                            {
                                byte[] byXMLFileBytes = new byte[fsXmlFile.Length];
                                fsXmlFile.Read(byXMLFileBytes, 0, (int)fsXmlFile.Length);
                                // The file bytes are decoded as UTF-8.
                                strReturnString = Encoding.UTF8.GetString(byXMLFileBytes);
                            }
                        }
                        catch (Exception ex)
                        {
                            Utils.DisplayMessage(p_FileName + "\r\n" + Utils.GetGenericExceptionMsgDetails(ref ex));
                        }
                    }

                    return strReturnString;
                }


                //
                // Method Name: GetGenericExceptionMsgDetails
                //
                // Description: This function will provide a general exception description
                //
                internal static string GetGenericExceptionMsgDetails(ref Exception p_ex)
                {
                    string strExceptionMessage = null;
                    // Only one level of inner exception is included. Deeper inner exceptions are
                    // not shown.
                    if (p_ex.InnerException != null)
                    {
                        strExceptionMessage = "Exception Message: \r\n" + p_ex.Message + "\r\n\r\nInner Exception Details: \r\n" + p_ex.InnerException.Message;
                    }
                    else
                    {
                        strExceptionMessage = "Exception Message: \r\n" + p_ex.Message;
                    }
                    return strExceptionMessage;
                }

                //
                // Method Name: StringToByteArrayUtf8
                //
                // Description: This function will convert a string into its UTF-8 bytes
                //
                internal static byte[] StringToByteArrayUtf8(string value)
                {
                    return new UTF8Encoding().GetBytes(value);
                }

                /// <summary>
                /// Only CellCount has a PRD name. Every other feature returns the empty string.
                /// </summary>
                internal static string GetPRDNameFromFeature(EnumFeature p_eFeature)
                {
                    string strPRDName = "";
                    switch (p_eFeature)
                    {
                        case EnumFeature.eCellCount:
                            strPRDName = "Cell Count";
                            break;
                    }

                    return strPRDName;
                }

                internal static string GetPRDFilePath(string p_strPRDname)
                {
                    string strPRDFilePath = "";
                    // An empty name returns an empty path. Otherwise the path is <startup
                    // folder>\PRD\<name>.PRD, so "Cell Count" maps to PRD\Cell Count.PRD.
                    if (p_strPRDname.Length > 0)
                        strPRDFilePath = System.Windows.Forms.Application.StartupPath + "\\PRD\\" + p_strPRDname + ".PRD";

                    return strPRDFilePath;
                }


                //***************************  Public Class Constructor  *******************************/
                public Utils()
                {

                } // End of Utils Constructor
    }  // End of class Utils
}
