#!/bin/bash
# Stand-in for the curve-fitting tool (CurveFitSetting.CurveFitPythonFile) that
# PythonToolController starts with the Python interpreter. Not the real tool: it reads
# "--port <send>,<listen>" from the arguments, tells the controller it is ready by sending
# "Ready,1" over TCP to 127.0.0.1:<listen> (the port the controller listens on), then stays up
# doing nothing until the controller kills it.
listen=""
while [ $# -gt 0 ]; do
  case "$1" in
    --port) listen="${2#*,}"; shift ;;
  esac
  shift
done
exec 3<>"/dev/tcp/127.0.0.1/$listen"
printf 'Ready,1' >&3
exec 3>&-
while :; do sleep 1; done
