// Stand-in for the Renronex plugin namespace: src names it only in `using` lines.
namespace Renronex { }
