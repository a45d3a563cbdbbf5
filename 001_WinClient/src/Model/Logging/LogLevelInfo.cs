/*
 * A record pairing a LoggerService log level with its display label, compared by value.
 */
using QUAROZO.Domain.Services.Logging;

namespace WinClient.Model.Logging;

public record LogLevelInfo(LoggerService.LogLevel Level, string Label);
