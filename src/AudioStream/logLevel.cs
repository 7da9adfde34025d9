/*
 * Log severity levels, with values rising from ERROR to DEBUG.
 */
namespace AudioStream {
public enum LogLevel
{
    ERROR   = 0,
    WARNING = 1,
    INFO    = 2,
    DEBUG   = 4,
};
}
