#define Launcher

using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
#if (Launcher)
using System.Windows;
#endif
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using RALSABEXCommon;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Grpc.Core;


namespace CalvoTia
{
    public partial class Form1 : Form
    {
        private bool GetRALSABEXConfigFile()
        {
            bool bRetVal = false;

            string strRALSABEXConfigFile = Environment.SystemDirectory + "\\fecedge.cfg";

            string strTempConfigFile = Environment.SystemDirectory + "\\temp2.fecdes";

            // check configuration file
            if (File.Exists(strRALSABEXConfigFile) == true)
            {
                try
                {
                    DesDecryptFile(strRALSABEXConfigFile, strTempConfigFile);
                    string strJsonString = File.ReadAllText(strTempConfigFile);
                    File.Delete(strTempConfigFile);
                    dynamic jsonObj = JsonConvert.DeserializeObject(strJsonString);

                    // get serial number
                    string strSerialNumber = jsonObj.deviceRegistered.deviceInfo.serialNumber;

                    // get update server information
                    strRALSABEXUpdateServer = jsonObj.deviceRegistered.serverInfo.updateServer;

                    // get IoT hub connection information
                    strIoTHubConnectionString = jsonObj.deviceRegistered.serverInfo.iotHubConnection;

                    // get data collect server information
                    strIoTHubName = jsonObj.deviceRegistered.serverInfo.dataServer;

                    // get license key
                    strLicenseKey = jsonObj.deviceRegistered.license.key;

                    // get license start date
                    strLicenseStartDate = jsonObj.deviceRegistered.license.startDatetime;

                    // get license end date
                    strLicenseEndDate = jsonObj.deviceRegistered.license.endDatetime;

                    // check license
                    listEnableFunction = new List<string>();
                    var functions = jsonObj.deviceRegistered.functions;
                    for (int nCount = 0 ; nCount < functions.Count ; nCount++)
                    {
                        string strFunction = functions[nCount];
                        listEnableFunction.Add(strFunction);
                    }

                    if (string.Compare(strDeviceId, strSerialNumber) == 0)
                    {
                        bRetVal = true;
                    }


                    DateTime dateTimeStart = Convert.ToDateTime(strLicenseStartDate);
                    DateTime dateTimeEnd = Convert.ToDateTime(strLicenseEndDate);
                    TimeSpan spanStart = DateTime.UtcNow - dateTimeStart;
                    TimeSpan spanEnd = DateTime.UtcNow - dateTimeEnd;
                    if (spanStart.TotalSeconds > 0 && spanEnd.TotalSeconds < 0)
                    {
                        bLicenseEffective = true;
                    }
                    else
                    {
                        bLicenseEffective = false;
                    }

                    if(bRetVal == false)
                    {
                        bLicenseEffective = false;
                    }

                    if (bLicenseEffective)
                    {
                        for (int nCount = 0; nCount < listEnableFunction.Count; nCount++)
                        {
                            if (string.Compare(listEnableFunction[nCount], "edgeUpdate") == 0)
                            {
                                bEdgeUpdate = true;
                            }
                            else if (string.Compare(listEnableFunction[nCount], "fileLaunch") == 0)
                            {
                                bFileLaunch = true;
                            }
                            else if (string.Compare(listEnableFunction[nCount], "apUpdate") == 0)
                            {
                                bAPUpdate = true;
                            }
                            else if (string.Compare(listEnableFunction[nCount], "fileDeploy") == 0)
                            {
                                bFileDeploy = true;
                            }
                            else if (string.Compare(listEnableFunction[nCount], "vnc") == 0)
                            {
                                bVNC = true;
                            }
                        }
                    }
                    else
                    {
                        bEdgeUpdate = false;
                        bFileLaunch = false;
                        bAPUpdate = false;
                        bFileDeploy = false;
                        bVNC = false;
                    }

                }
                catch (Exception ex)
                {
                    ErrorLog("GetConfigFile error!!!!!!");
                    ErrorLog(ex.Message);
                }
            }

            return bRetVal;
        }

    }
}
