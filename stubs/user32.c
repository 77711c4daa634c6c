/* Stand-in for user32.dll's MoveWindow, which TheGame imports; Windows' user32 does not exist on
 * Linux. The build compiles this file into a shared library named user32.dll next to the game,
 * where .NET finds it by that name. The handle is MonoGame's SDL window, which is moved and
 * sized through the SDL library the game has already loaded. */
#include <dlfcn.h>

int MoveWindow(void *window, int x, int y, int width, int height, int repaint)
{
  void *sdl = dlopen("libSDL2-2.0.so.0", RTLD_NOW | RTLD_NOLOAD);
  void (*setPosition)(void *, int, int);
  void (*setSize)(void *, int, int);
  if (sdl == 0 || window == 0)
    return 0;
  setPosition = (void (*)(void *, int, int))dlsym(sdl, "SDL_SetWindowPosition");
  setSize = (void (*)(void *, int, int))dlsym(sdl, "SDL_SetWindowSize");
  if (setPosition != 0 && setSize != 0) {
    setSize(window, width, height);
    setPosition(window, x, y);
  }
  dlclose(sdl);
  (void)repaint;
  return setPosition != 0 && setSize != 0;
}
