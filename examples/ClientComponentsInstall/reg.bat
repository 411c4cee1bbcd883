echo "reg.bat $(date -u +%H:%M:%S)" >> "$(dirname "$0")/ran.txt"
