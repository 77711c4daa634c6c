/*
 * Sends a diagnostic message over HTTP in the background, one request at a time. Report writes the
 * message to the trace output and starts an asynchronous GET that carries the message in the query
 * string, keeping the request in the static wreq. While wreq is set, further calls return at once
 * and their messages are neither traced nor sent. responseReceived completes the request, reads
 * one line of the response and clears wreq.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Diagnostics;

namespace Oozi
{
    class Reporting
    {
        public static void Report(string message)
        {
            if(wreq == null)
            {
                Trace.WriteLine(message);
            } else
                return;

            try
            {
                Uri uriAddress = new Uri("http://www.reporting.example/oozi_reporting/oozi_report_878.php5?message="+message);

                wreq = WebRequest.Create(uriAddress);
                RequestState rs = new RequestState();
                rs.Request = wreq;

                wreq.BeginGetResponse(new AsyncCallback(responseReceived), rs);
            }
            catch (System.Exception)
            {
                // A failure to create or start the request clears wreq, so later reports are not
                // blocked.
                wreq = null;
            }
        }

        static void responseReceived(IAsyncResult async)
        {
            try
            {
                // The response is taken from the static wreq rather than from the RequestState
                // passed as the async state.
                WebResponse webResponse = wreq.EndGetResponse(async);
                Stream streamResponse = webResponse.GetResponseStream();
                StreamReader streamRead = new StreamReader(streamResponse);
                streamRead.ReadLine();
                streamResponse.Close();
                streamRead.Close();

                // Cleared here on success; if the response throws, the catch below clears it so
                // the next Report can be sent.
                wreq = null;
            }
            catch (System.Exception)
            {
                wreq = null;
            }
        }

        static WebRequest wreq;

        /// <summary>
        /// Async state handed to BeginGetResponse; it holds the request alongside read buffers.
        /// </summary>
        public class RequestState
        {
            const int BufferSize = 1024;
            public StringBuilder RequestData;
            public byte[] BufferRead;
            public WebRequest Request;
            public Stream ResponseStream;
            public Decoder StreamDecode = System.Text.Encoding.UTF8.GetDecoder();
            public RequestState()
            {
                BufferRead = new byte[BufferSize];
                RequestData = new StringBuilder(String.Empty);
                Request = null;
                ResponseStream = null;
            }
        }
    }
}
