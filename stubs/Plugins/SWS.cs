// Stand-in for the SWS plugin namespace: src names it only in `using` lines.
namespace SWS { }
