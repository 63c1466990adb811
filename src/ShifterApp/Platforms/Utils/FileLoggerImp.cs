/*
 * Hands out one shared FileLoggerImpl, created on the first read of Instance and returned
 * unchanged on every later read.
 */
using ShifterApp.Utils;

namespace ShifterApp.Platforms.Utils;

public static class FileLoggerImp
{
    private static FileLoggerImpl instance;

    public static FileLoggerImpl Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new FileLoggerImpl();
            }
            return instance;
        }
    }
}
