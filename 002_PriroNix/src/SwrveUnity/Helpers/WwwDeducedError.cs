/*
 * Classifies a request outcome: none, a network error, or an application error in the header or
 * body.
 */
namespace SwrveUnity.Helpers {
  public enum WwwDeducedError {
    NoError,
    NetworkError,
    ApplicationErrorHeader,
    ApplicationErrorBody
  };

}
