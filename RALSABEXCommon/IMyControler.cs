namespace Interfaces
{
    /// <summary>
    /// Remoting interface of the RALSABEX service (bQueryByService); the service that serves it is
    /// not part of this suite.
    /// </summary>
    public interface IMyControler
    {
        bool checkBusy();
        string ShellExec(string strFile, string strArgument);
        int DoFunction(string strFunction);
        string GetData(string strName);
    }
}
