using System;
using System.Collections.Generic;
using System.IO;

namespace PeldeRen
{

    /// <summary>
    /// Interface for implementation providing the communication protocol 
    /// between the client and the backend service. 
    /// </summary>
    public interface Transport
    {

        /// <summary>
        /// Sends a request to the server using HTTP GET or HTTP POST, using user 
        /// credentials if required.
        /// </summary>
        /// <param name="servicePath">The path on the server to call, including parameters for the request.
        /// If the url does not start with a '/' one is automatically appended at the beginning of the URL.</param>
        /// <param name="requestMethod">The HTTP/1.1 method to use, POST or GET.</param>
        /// <param name="parameters">The map of parameters for the request.</param>
        /// <param name="credentials">The user credentials to use. Should depend on the transport.</param>
        /// <returns>The stream with the response.</returns>
        Stream sendRequest(String servicePath, String requestMethod, Dictionary<String, String> parameters = null, Object credentials = null);
    }

}
