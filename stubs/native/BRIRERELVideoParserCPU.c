/*
 * Stand-in for the native "BRIRERELVideoParserCPU" plugin (robot-video decoder, CPU renderer) that
 * UseRenderingPluginCPU calls through DllImport. It is the BRIRERELVideoParser stand-in built as a
 * second library: the same members, of which the CPU script calls all but GetRenderEventFunc.
 * Build: gcc -shared -fPIC -o libBRIRERELVideoParserCPU.so BRIRERELVideoParserCPU.c
 */
#include "BRIRERELVideoParser.c"
