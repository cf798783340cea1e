// Stand-in for the Facebook SDK namespace: the scripts import Facebook.Unity but call nothing in it.
namespace Facebook.Unity { internal static class Placeholder { } }
