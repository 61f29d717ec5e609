/*
 * Bundles a WebRequest with an error message string; the constructor sets both to null.
 */
using System.Net;

public class RequestState{
    public RequestState(){
        webRequest = null;
        errorMessage = null;
    }

    public WebRequest webRequest;
    public string errorMessage;
}
