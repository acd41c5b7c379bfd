/*
 * Runs single FTP operations against one host with fixed credentials through FtpWebRequest. Each
 * method builds a request for host + "/" + path and sets an FTP command: MKD, RETR, STOR, DELE,
 * SIZE or NLST. On success it closes the response and streams and then nulls the request. The
 * request, response and stream fields hold only the operation in progress, and the next call
 * overwrites them. Every method except Upload catches exceptions and writes them to the console
 * instead of throwing, while Upload lets failures reach the caller.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;

public class Ftp
{
    private readonly string _host;

    private readonly string _user;

    private readonly string _pass;

    private FtpWebRequest _ftpRequest;

    private FtpWebResponse _ftpResponse;

    private Stream _ftpStream;

    /// <summary>
    /// Chunk size for the copy loops in both Download and Upload.
    /// </summary>
    private const int _bufferSize = 2048;

    public Ftp(string hostIP, string userName, string password)
    {
        _host = hostIP;
        _user = userName;
        _pass = password;
    }

    public void CreateDirectory(string newDirectory)
    {
        try
        {
            _ftpRequest = (FtpWebRequest)WebRequest.Create(_host + "/" + newDirectory);
            _ftpRequest.Credentials = new NetworkCredential(_user, _pass);
            _ftpRequest.UseBinary = true;
            _ftpRequest.UsePassive = true;
            _ftpRequest.KeepAlive = true;
            _ftpRequest.Method = "MKD";
            // Any failure, including a server refusal, is logged and not thrown, so the caller
            // cannot tell whether the directory was made.
            _ftpResponse = (FtpWebResponse)_ftpRequest.GetResponse();
            _ftpResponse.Close();
            _ftpRequest = null;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }
    }

    public void Download(string remoteFile, string localFile)
    {
        FileStream fileStream = null;
        try
        {
            _ftpRequest = (FtpWebRequest)WebRequest.Create(_host + "/" + remoteFile);
            _ftpRequest.Credentials = new NetworkCredential(_user, _pass);
            _ftpRequest.UseBinary = true;
            _ftpRequest.UsePassive = true;
            _ftpRequest.KeepAlive = true;
            _ftpRequest.Method = "RETR";
            _ftpResponse = (FtpWebResponse)_ftpRequest.GetResponse();
            _ftpStream = _ftpResponse.GetResponseStream();
            // FileMode.Create overwrites an existing local file of the same name.
            fileStream = new FileStream(localFile, FileMode.Create);
            byte[] buffer = new byte[_bufferSize];
            // Copies in 2048-byte chunks until Read returns 0 at end of stream. A failure mid-copy
            // is logged and passed on to the outer catch, which removes the partial file.
            int bytesRead = _ftpStream.Read(buffer, 0, _bufferSize);
            try
            {
                while (bytesRead > 0)
                {
                    fileStream.Write(buffer, 0, bytesRead);
                    bytesRead = _ftpStream.Read(buffer, 0, _bufferSize);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                throw;
            }

            // These closes run only when the copy succeeds; on failure the outer catch closes only
            // the local file.
            fileStream.Close();
            _ftpStream.Close();
            _ftpResponse.Close();
            _ftpRequest = null;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
            // A transfer that failed once the local file was made leaves no partial file behind.
            if (fileStream != null)
            {
                fileStream.Close();
                File.Delete(localFile);
            }
        }
    }

    public void Upload(string remoteFile, string localFile)
    {
        Debug.Log(string.Format("Create an FTP Request {0}", _host + "/" + remoteFile));
        _ftpRequest = (FtpWebRequest)WebRequest.Create(_host + "/" + remoteFile);

        Debug.Log("Log in to the FTP Server with the User Name and Password Provided");
        _ftpRequest.Credentials = new NetworkCredential(_user, _pass);
        _ftpRequest.UseBinary = true;
        // Upload uses active mode, while every other method here uses passive mode.
        _ftpRequest.UsePassive = false;
        _ftpRequest.KeepAlive = true;
        _ftpRequest.Method = "STOR";
        // The data connection is opened before the local file is read.
        _ftpStream = _ftpRequest.GetRequestStream();
        // A missing or locked local file throws here, and the exception goes to the caller.
        FileStream fileStream = File.Open(localFile, FileMode.Open);
        byte[] buffer = new byte[_bufferSize];
        int bytesRead = fileStream.Read(buffer, 0, _bufferSize);
        Debug.LogWarning(string.Format("$$$$$$$$$$$$$ byteBuffer.Length  {0}", buffer.Length));
        try
        {
            while (bytesRead != 0)
            {
                _ftpStream.Write(buffer, 0, bytesRead);
                bytesRead = fileStream.Read(buffer, 0, _bufferSize);
            }
        }
        catch (Exception ex)
        {
            // A failed write is logged and ends the loop, so the remaining bytes are not sent; the
            // streams below are still closed.
            Console.WriteLine(ex.ToString());
        }

        fileStream.Close();
        _ftpStream.Close();
        _ftpRequest = null;
    }

    public void Delete(string deleteFile)
    {
        try
        {
            _ftpRequest = (FtpWebRequest)WebRequest.Create(_host + "/" + deleteFile);
            _ftpRequest.Credentials = new NetworkCredential(_user, _pass);
            _ftpRequest.UseBinary = true;
            _ftpRequest.UsePassive = true;
            _ftpRequest.KeepAlive = true;
            _ftpRequest.Method = "DELE";
            _ftpResponse = (FtpWebResponse)_ftpRequest.GetResponse();
            _ftpResponse.Close();
            _ftpRequest = null;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }
    }

    /// <summary>
    /// Returns the response text, the reported content length when the stream is empty, and
    /// string.Empty when the request fails.
    /// </summary>
    public string GetFileSize(string fileName)
    {
        try
        {
            _ftpRequest = (FtpWebRequest)WebRequest.Create(_host + "/" + fileName);
            _ftpRequest.Credentials = new NetworkCredential(_user, _pass);
            _ftpRequest.UseBinary = true;
            _ftpRequest.UsePassive = true;
            _ftpRequest.KeepAlive = true;
            _ftpRequest.Method = "SIZE";
            _ftpResponse = (FtpWebResponse)_ftpRequest.GetResponse();
            _ftpStream = _ftpResponse.GetResponseStream();
            StreamReader streamReader = new StreamReader(_ftpStream);
            // For a SIZE request the reported content length carries the file size, which becomes
            // the result when the body has nothing to read.
            string result = _ftpResponse.ContentLength.ToString();
            try
            {
                // ReadToEnd consumes the whole stream, so this loop body runs at most once.
                while (streamReader.Peek() != -1)
                {
                    result = streamReader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            streamReader.Close();
            _ftpStream.Close();
            _ftpResponse.Close();
            _ftpRequest = null;
            return result;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }

        return string.Empty;
    }

    public string[] DirectoryListSimple(string directory)
    {
        try
        {
            _ftpRequest = (FtpWebRequest)WebRequest.Create(_host + "/" + directory);
            _ftpRequest.Credentials = new NetworkCredential(_user, _pass);
            _ftpRequest.UseBinary = true;
            _ftpRequest.UsePassive = true;
            _ftpRequest.KeepAlive = true;
            _ftpRequest.Method = "NLST";
            _ftpResponse = (FtpWebResponse)_ftpRequest.GetResponse();
            _ftpStream = _ftpResponse.GetResponseStream();
            StreamReader streamReader = new StreamReader(_ftpStream);
            string listing = null;
            try
            {
                while (streamReader.Peek() != -1)
                {
                    // Each line gets a trailing "|", so the lines "a" and "b" build "a|b|", which
                    // splits into ["a", "b", ""] with an empty last entry.
                    listing = listing + streamReader.ReadLine() + "|";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

            streamReader.Close();
            _ftpStream.Close();
            _ftpResponse.Close();
            _ftpRequest = null;
            try
            {
                // An empty listing leaves it still null, and Split throws; that exception is
                // logged and control falls through.
                return listing.Split("|".ToCharArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.ToString());
        }

        // Failure gives a one-element buffer holding an empty string, not an empty buffer.
        return new string[1] { string.Empty };
    }
}
