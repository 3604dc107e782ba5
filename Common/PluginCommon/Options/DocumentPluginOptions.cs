/*
 * PDF, PPT and Word plugin options, each a plain SimulationPluginOption.
 */
namespace PluginCommon.Options;

public class PdfPluginOption : SimulationPluginOption;

public class PptPluginOption : SimulationPluginOption;

public class WordPluginOption : SimulationPluginOption;
