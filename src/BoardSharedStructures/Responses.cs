using System;

namespace BoardSharedStructures
{
    /// <summary>
    /// What the server answers to a request.
    /// </summary>
    [Serializable]
    public class ActionResponse
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// The answer to a selection: the selection as the client keeps it and as the server
    /// resolved it.
    /// </summary>
    [Serializable]
    public class SelectResponse : ActionResponse
    {
        public ClientFilters ClientFilters { get; set; }

        public ServerFilters ServerFilters { get; set; }
    }

    [Serializable]
    public class BoardServerException : Exception
    {
        public BoardServerException(string message) : base(message)
        {
        }
    }
}
