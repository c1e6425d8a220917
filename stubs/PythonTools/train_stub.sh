#!/bin/sh
# Stand-in for the deep-learning training program (the engine's TrainPythonFile) that
# DeepLearningTrainProcess starts with the Python interpreter. Not the real trainer: it reads the
# --result folder and --stoptrigger from the arguments the controller passes, prints one progress
# line per epoch on standard output in the form the training controller reads
# ("<iteration> iter, <epoch> epoch / <stop trigger> iterations"), and ends when the controller
# writes stop.txt into that folder.
result=""
stop=""
while [ $# -gt 0 ]; do
  case "$1" in
    --result) result="$2"; shift ;;
    --stoptrigger) stop="$2"; shift ;;
  esac
  shift
done
epoch=0
# The loop also ends when the result folder is gone, so a run nobody stops does not stay behind.
while [ -d "$result" ] && [ ! -f "$result/stop.txt" ]; do
  epoch=$((epoch + 1))
  echo "$epoch iter, $epoch epoch / $stop iterations"
  sleep 0.2
done
