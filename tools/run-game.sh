#!/usr/bin/env bash
# Starts the built game on its own Xvfb display, plays the given xdotool steps and saves a
# screenshot after each: tools/run-game.sh OUTDIR [STEP ...]
# A step is "key:NAME" (held for 0.2 s, as a player presses it), "click:X,Y", "type:TEXT" or
# "wait:SECONDS". The screen is 800x480 (SCREEN=WxH to change), the size of the window the game opens
# when no window manager makes it full screen. Needs Debian's xvfb, xdotool and imagemagick; the game runs with OpenAL's
# silent output and HOME in OUTDIR, so its saved files land in OUTDIR/home/Documents/SaveData.
set -u
out=$(realpath -m "$1"); shift
root=$(cd "$(dirname "$0")/.." && pwd)
bin="$root/Solar2/bin/Debug/net10.0"
mkdir -p "$out/home/Documents"
display=:$((90 + RANDOM % 100))
Xvfb "$display" -screen 0 "${SCREEN:-800x480}x24" -nolisten tcp >"$out/xvfb.log" 2>&1 &
xvfb=$!
sleep 1
(cd "$bin" && DISPLAY=$display HOME="$out/home" ALSOFT_DRIVERS=null exec ./Solar2) >"$out/game.log" 2>&1 &
game=$!
export DISPLAY=$display
sleep 8
n=0
shot() { n=$((n + 1)); import -window root "$out/shot$n.png"; }
shot
for step in "$@"; do
  case "$step" in
    key:*) xdotool keydown "${step#key:}"; sleep 0.2; xdotool keyup "${step#key:}" ;;
    click:*) IFS=, read -r x y <<<"${step#click:}"; xdotool mousemove "$x" "$y" mousedown 1; sleep 0.2; xdotool mouseup 1 ;;
    type:*) xdotool type --delay 150 "${step#type:}" ;;
    wait:*) sleep "${step#wait:}"; continue ;;
  esac
  sleep 1.5
  shot
done
kill $game 2>/dev/null; wait $game 2>/dev/null
kill $xvfb 2>/dev/null
echo "screenshots in $out; game output in $out/game.log"
